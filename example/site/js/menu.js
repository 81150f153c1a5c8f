function menu() { return true; }
