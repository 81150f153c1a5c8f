/*
 * Delegate types for passing brush-drawn text, colored captions, progress steps, a progress
 * maximum and a finish signal; none return values.
 */
using System.Drawing;

namespace Minotor.easyGen.Export {
    #region Delegates
    public delegate void DelegateAddString(string s, Brush b);
    public delegate void DelegateCaption(string s, Color c);
    public delegate void DelegateProgressIncrease();
    public delegate void DelegateProgressMaximum(int v);
    public delegate void DelegateThreadFinished();
    #endregion
}
