using System;
using System.Collections;

namespace Minotor.easyGen.HTML_Parser
{
	/// <summary>
	/// What Parse returns in place of a character when it has read a tag.
	/// </summary>
	public enum HTMLChar
	{
		HTML_TAG = 0
	}

	/// <summary>
	/// One attribute of a tag; an attribute written without a value has the value "".
	/// </summary>
	public class Attribute
	{
		public string Name;
		public string Value;

		public Attribute(string name, string value)
		{
			Name = name;
			Value = value;
		}
	}

	/// <summary>
	/// A tag: its name ("/form" for a closing tag) and its attributes in the order written.
	/// </summary>
	public class AttributeList
	{
		public string Name = "";
		public ArrayList List = new ArrayList();

		/// <summary>
		/// The attribute of that name, in any case, or null when the tag has none.
		/// </summary>
		public Attribute this[string name]
		{
			get
			{
				foreach (Attribute a in List)
				{
					if (string.Compare(a.Name, name, true) == 0)
					{
						return a;
					}
				}
				return null;
			}
		}
	}

	/// <summary>
	/// Reads HTML one character at a time: Parse returns the next text character, or
	/// HTMLChar.HTML_TAG after reading a whole tag, which GetTag then gives. Comments are skipped.
	/// </summary>
	public class ParseHTML
	{
		private string source = "";
		private int idx;
		private AttributeList tag;

		public string Source
		{
			get { return source; }
			set
			{
				source = value;
				idx = 0;
			}
		}

		public bool Eof()
		{
			return idx >= source.Length;
		}

		public AttributeList GetTag()
		{
			return tag;
		}

		public char Parse()
		{
			char c = source[idx++];
			if (c != '<' || Eof() || !(Char.IsLetter(source[idx]) || source[idx] == '/' || source[idx] == '!'))
			{
				return c;
			}
			if (string.CompareOrdinal(source, idx, "!--", 0, 3) == 0)
			{
				int end = source.IndexOf("-->", idx);
				idx = (end < 0)? source.Length: end + 3;
				tag = new AttributeList();
				tag.Name = "!--";
				return (char)HTMLChar.HTML_TAG;
			}
			tag = new AttributeList();
			tag.Name = ReadWord();
			while (!Eof() && source[idx] != '>')
			{
				if (Char.IsWhiteSpace(source[idx]) || source[idx] == '/')
				{
					idx++;
					continue;
				}
				string name = ReadWord();
				string value = "";
				if (name.Length == 0)
				{
					// A stray '=' that starts no attribute.
					idx++;
					continue;
				}
				SkipSpace();
				if (!Eof() && source[idx] == '=')
				{
					idx++;
					SkipSpace();
					if (!Eof() && (source[idx] == '"' || source[idx] == '\''))
					{
						int end = source.IndexOf(source[idx], idx + 1);
						if (end < 0)
						{
							end = source.Length;
						}
						value = source.Substring(idx + 1, end - idx - 1);
						idx = Math.Min(end + 1, source.Length);
					}
					else
					{
						value = ReadWord();
					}
				}
				tag.List.Add(new Attribute(name, value));
			}
			idx++;
			return (char)HTMLChar.HTML_TAG;
		}

		/// <summary>
		/// Reads up to white space, '=', '>' or the end of an empty tag.
		/// </summary>
		private string ReadWord()
		{
			int start = idx;
			while (!Eof() && !Char.IsWhiteSpace(source[idx]) && source[idx] != '=' && source[idx] != '>'
				&& !(source[idx] == '/' && idx > start && idx + 1 < source.Length && source[idx + 1] == '>'))
			{
				idx++;
			}
			return source.Substring(start, idx - start);
		}

		private void SkipSpace()
		{
			while (!Eof() && Char.IsWhiteSpace(source[idx]))
			{
				idx++;
			}
		}
	}
}
