using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace QUADETOR.Lib
{
	/// <summary>
	/// Keeps the whole file in memory as lines; reads and writes change only this list until Save
	/// is called.
	/// </summary>
	public class TINI
	{
		// Seznam stringu, ktere jsou ocislovane tak, jak jsou v souboru
		public List<string> lines = new List<string>();

		// Vlozeny string, jestli lze o nem rict, ze je to konec bloku
		private bool FindEnd(string s)
		{
			// Pokud je to konec radky - nefunguje
			if (s.Length == 0) return false;
			// Jestli to byl string je zavorkovany - je to konec
			if (s[0] == '[') return true;
			return false;
		}

		// Vlozeny string, jestli obsahuje hledanou property
		string property;
		private bool FindProperty(string s)
		{
			// Delka radky musi byt delsi, nez delka hledaneho stringu
			if (s.Length < property.Length) return false;
			// Pokud v tom retezci neni rovno nekde - nefunguje
			int i = s.IndexOf('=');
			if (i == -1) return false;
			// Only the exact text before the first '=' must match, so "Port=5" does not match
			// "Port " or "port".
			if (s.Substring(0, i) != property) return false;
			return true;
		}

		public string soubor;
		public string cesta;
		// Konstruktor
		public TINI(string soubor)
		{
			// Aktualni cesta do adresare
			cesta = soubor.Substring(0, soubor.LastIndexOf('\\') + 1);
			this.soubor = soubor;
			// Rozdeleni vstupniho souboru na jednotlive radky
			lines.Clear();
			// Otevreni souboru
			if (!File.Exists(soubor)) return;
			StreamReader sr = File.OpenText(soubor);
			// Nacteni obsahu
			string s = "";
			while ((s = sr.ReadLine()) != null)
			{
				lines.Add(s);
			}
			sr.Close();
			sr.Dispose();
		}

		// Destruktor
		public void Dispose()
		{
			lines.Clear();
			property = null;
			soubor = null;
		}

		// Cteni
		private string Read(string blok, string property)
		{
			int iZac = -1; int iKon = -1; int iProp = -1;
			this.property = property;

			try
			{
				// Najdi blok
				iZac = lines.IndexOf("[" + blok + "]");
				if (iZac == -1) return null;
				// Pokud se jedna o posledni radku v souboru
				if (iZac == (lines.Count - 1)) return null;
				// Najdi konec bloku
				iKon = lines.FindIndex(iZac + 1, FindEnd);
				if (iKon == -1) iKon = lines.Count - 1;
				// Najdi property
				iProp = lines.FindIndex(iZac + 1, iKon - iZac, FindProperty);
				if (iProp == -1) return null;
				// Najdi rovnitko
				iZac = lines[iProp].IndexOf('=');
				if (iZac == -1) return null;
			}
			catch
			{
				return null;
			}
			// Precti hodnotu
			string hodnota = lines[iProp].Substring(iZac + 1);
			// An empty value after '=' is treated as missing, so ReadString returns its default
			// for "Name=".
			if (hodnota != "")
				return hodnota;
			// Pokud je prazdna
			else
				return null;
		}

		// Zapis
		private void Write(string blok, string property, string value)
		{
			int iZac = -1; int iKon = -1; int iProp = -1;
			this.property = property;
			// Najdi blok
			iZac = lines.IndexOf("[" + blok + "]");
			// Jestli tam neni, pridej ho
			if (iZac == -1)
			{
				lines.Add("[" + blok + "]");
				lines.Add(property + "=" + value);
				lines.Add("");
				return;
			}
			// Najdi konec bloku
			iKon = lines.FindIndex(iZac + 1, FindEnd);
			if (iKon == -1) iKon = lines.Count - 1;
			// Najdi property
			iProp = lines.FindIndex(iZac + 1, iKon - iZac, FindProperty);
			if (iProp == -1)
				// Jestli tam neni, vloz ji dovnitr bloku
				lines.Insert(iZac + 1, property + "=" + value);
			else
				// Nastav novou hodnotu
				lines[iProp] = property + "=" + value;
		}

		// Implicitni jmeno souboru neni podporovano
		public static string GetDefaultFile()
		{
            return "NotSupported";
		}

		// Vymaze celou obsah aktualniho INI souboru (na disku se nevymaze)
		public void Clear()
		{
			lines.Clear();
		}
        
		// Zapis lines na disk
		public void Save()
		{
			// Ulozit zpet na disk
			StreamWriter sw = File.CreateText(soubor);

            foreach (string s in lines)
			{
				sw.WriteLine(s);
			}
			sw.Close();
			sw.Dispose();
		}

		// Cte hodnotu ze souboru
		public string ReadString(string blok, string property, string defaultValue)
		{
			string s = null;
			s = Read(blok, property);
			// Vrati default hodnotu
			if (s == null) return defaultValue;
			return s;
		}

		public int ReadInt(string blok, string property, int defaultValue)
		{
			string s = null;
			s = Read(blok, property);
			// Vrati default hodnotu
			if (s == null) return defaultValue;

			try
			{
				return Convert.ToInt32(s);
			}
			catch
			{
				return defaultValue;
			}
		}

		public bool ReadBool(string blok, string property, bool defaultValue)
		{
			string s = null;
			s = Read(blok, property);
			// Vrati default hodnotu
			if (s == null) return defaultValue;
			try
			{
				return Convert.ToBoolean(s);
			}
			catch
			{
				return defaultValue;
			}
		}

		// Precte vlozenou barvu
		public Color ReadColor(string blok, string property, Color defaultValue)
		{
			string s = null;
			s = Read(blok, property);
			// Vrati default hodnotu
			if (s == null) return defaultValue;
			try
			{
				// Values are stored as "A,R,G,B", matching WriteColor; fewer than four parts or a
				// number out of 0..255 returns the default.
				string[] argbs = s.Split(new char[] { ',' });
				return Color.FromArgb(Convert.ToInt16(argbs[0]),
					Convert.ToInt16(argbs[1]), Convert.ToInt16(argbs[2]), Convert.ToInt16(argbs[3]));
			}
			catch
			{
				return defaultValue;
			}
		}

		// Zapise string - obecne cteni a zapis dat
		public void WriteString(string blok, string property, string value)
		{
			Write(blok, property, value);
		}

		public void WriteInt(string blok, string property, int value)
		{
			Write(blok, property, Convert.ToString(value));
		}

		public void WriteBool(string blok, string property, bool value)
		{
			Write(blok, property, value.ToString());
		}
        
		// Zapise color
		public void WriteColor(string blok, string property, Color value)
		{
			Write(blok, property, value.A.ToString() + "," + value.R.ToString() + "," + value.G.ToString() + "," + value.B.ToString());
		}
	}
}
