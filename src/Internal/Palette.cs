/*
 * Loads a colour palette from binary palette data and answers colour lookups for chart elements
 * and series. The data comes from the chart's own resources, a named assembly's resources or a
 * resource file. Set tries the requested name and falls back to the default. LoadPalette reads 49
 * RGB triples, then walks the named entries after them until one matches the text after the name's
 * last dot, and takes that entry's 16-byte series map and 28-byte element map. Persistence stores
 * either the palette name or, for palettes read from a resource file, the three arrays themselves.
 */
using DravoTec.WinForms;
using System;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Text;
using System.Globalization;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal
{
	public sealed class Palette: IPersistable
	{
		public Palette() {}
		public Palette(string sName)
		{
			Set(sName);
		}

		/// <summary>
		/// When m_bUser is set, only the arrays are persisted and the name is skipped. Otherwise
		/// only the name is persisted, and on load it is normalized and reloaded through Set.
		/// </summary>
		void IPersistable.Serialize(bool saving,IPersistBase pb)
		{
			pb.Serialize("User",ref m_bUser,false);
			if (m_bUser)
			{
				m_Colors = (System.Drawing.Color[])(pb.Serialize("Colors",m_Colors,null,ObjFlags.GetNonDepAsLink));
				m_SeriesMap = (byte[])(pb.Serialize("Series",m_SeriesMap,null,ObjFlags.GetNonDepAsLink));
				m_Map = (byte[])(pb.Serialize("Elem",m_Map,null,ObjFlags.GetNonDepAsLink));
				return;
			}

			pb.Serialize("Name",ref m_sName);
			if (saving)
				return;

			m_sName = FixPaletteName(m_sName);
			Set(m_sName);
		}

		public string Name
		{
			get {return m_sName;}
		}

		/// <summary>
		/// Map bytes below 49 index m_Colors, and 242 to 255 pick system colours, some adjusted for
		/// mono display or alpha. Any other byte yields black. For example, byte 253 returns
		/// SystemColors.Control.
		/// </summary>
		public System.Drawing.Color GetElementColor(ElementColor elem)
		{
			byte iIndex = m_Map[(int)elem];

			if (iIndex < NUM_COLORS)
				return m_Colors[iIndex];

			switch(iIndex)
			{
				case 242:
					return AdornmentPainter.ApplyAlpha(32, SystemColors.Highlight);
				case 243:
					return SystemColors.HighlightText;
				case 244:
					return SystemColors.Highlight;
				case 245:
					return SystemColors.ActiveCaptionText;
				case 246:
					return SystemColors.ActiveCaption;
				case 247:
					return SystemColors.ControlDarkDark;
				case 248:
					if (AdornmentPainter.IsMono())
						return SystemColors.Control;
					return SystemColors.ControlLightLight;
				case 249:
					if (AdornmentPainter.IsMono())
						return SystemColors.Control;
					return SystemColors.ControlLight;
				case 250:
					return SystemColors.ControlText;
				case 251:
					return SystemColors.WindowText;
				case 252:
					return SystemColors.ControlDark;
				case 253:
					return SystemColors.Control;
				case 254:
					return SystemColors.Window;
				case 255:
					return Color.Transparent;
			}

			return Color.Black;
		}

		public System.Drawing.Color GetSeriesColor(int nSeries)
		{
			if (nSeries < 0)
				return Color.Empty;

			// Series indices wrap every 16 entries, so series 18 uses series-map entry 2.
			byte iIndex = m_SeriesMap[nSeries % NUM_SER_COLORS];

			return m_Colors[iIndex];
		}

		public System.Drawing.Color[] Colors
		{
			get {return m_Colors;}
		}

		/// <summary>
		/// Given "Pastel.Dark", the file is "Pastel", the extension is "Dark", and "Pastel.pal" is
		/// tried first among the chart resources.
		/// </summary>
		byte[] Load(string sName,out string sExt)
		{
			string sFile;
			byte[] rgBuf = null;

			int i = sName.LastIndexOf('.');
			if (i == -1)
			{
				sExt = null;
				sFile = sName;
			}
			else
			{
				sFile = sName.Substring(0, i);
				sExt = sName.Substring(i+1);
			}

			string sFileExt = sFile+".pal";
			rgBuf = (byte[]) Chart.GetResourceObject(sFileExt, true);
			if (rgBuf != null)
				return rgBuf;

			try
			{
				string[] sa = sName.Split('|');
				if (sa.Length >= 2)
				{
					ResourceSet rs = null;

					// Four parts mean assembly, resource base name, resource name and extension.
					if (sa.Length == 4)
					{
						Assembly assm = Assembly.Load(sa[0]);
						ResourceManager rm = new ResourceManager(sa[1], assm);
						rs = rm.GetResourceSet(CultureInfo.InvariantCulture, true, true);
						rgBuf = (byte[])AdornmentPainter.LoadFromResources(rs, sa[2], true);
						sExt = sa[3];
					}

					// This branch covers fewer parts or an empty four-part lookup. The first part
					// is a resource file, the second is the resource name and an optional third is
					// the extension. Data found this way marks the palette as user data.
					if (rgBuf == null)
					{
						if (sa.Length >= 3)
							sExt = sa[2];
						else
							sExt = null;

						rs = new ResourceSet(sa[0]);
						rgBuf = (byte[])AdornmentPainter.LoadFromResources(rs, sa[1], true);
						m_bUser = true;
					}

					if (rs != null)
						rs.Close();
				}
			}
			catch (FileNotFoundException) {} 
			catch (InvalidCastException) {}

			return rgBuf;
		}

		void Set(string sName)
		{
			if (sName == null)
				sName = DefaultPaletteName;
			// The result of the fallback load is not checked.
			if (!LoadPalette(sName))
				LoadPalette(DefaultPaletteName);
		}

		bool LoadPalette(string sName)
		{
			m_sName = sName;
			string sExt;
			byte[] rgBuf = Load(sName,out sExt);
			int nPtr;

			if (rgBuf == null)
				return false;

			m_Colors = new Color[NUM_COLORS];
			nPtr = 0;

			for (int i=0;i<NUM_COLORS;i++)
			{
				m_Colors[i] = Color.FromArgb(rgBuf[nPtr], rgBuf[nPtr+1], rgBuf[nPtr+2]);
				nPtr += 3;
			}

			int nLen = rgBuf.Length;
			StringBuilder sb = new StringBuilder(20);

			// Each entry is a separator byte, then a name ending at a dot not followed by a
			// letter, then 44 map bytes. With no extension the first entry is taken. Stepping past
			// the buffer end returns false.
			while (true)
			{
				sb.Length = 0;
				nPtr++;
				if (nPtr > nLen)
					return false;

				while (nPtr < nLen)
				{
					if (rgBuf[nPtr] == '.' && (nPtr+1 >= nLen || !Char.IsLetter((char)rgBuf[nPtr+1])))
						break;
					sb.Append((char)rgBuf[nPtr++]);
				}
				nPtr++;

				// The match is case-insensitive and uses the invariant culture.
				if (sExt == null || string.Compare(sb.ToString(), sExt, true, CultureInfo.InvariantCulture) == 0)
					break;

				nPtr+=44; //goto next string
			}

			//found our colors
			m_SeriesMap = new byte[NUM_SER_COLORS];
			
			for (int i=0;i<NUM_SER_COLORS;i++)
			{
				m_SeriesMap[i] = rgBuf[nPtr];
				nPtr++;
			}

			int nSize = 28;

			m_Map = new byte[nSize];

			for (int i=0;i<nSize;i++)
			{
				m_Map[i] = rgBuf[nPtr];
				nPtr++;
			}

			return true;
		}

		/// <summary>
		/// For the j-th entry, stores "sName.entryName" at palettes[pos[j]], and skips it when
		/// pos[j] is -1. Here names end at the first dot, which is why the step below is 45 rather
		/// than 44.
		/// </summary>
		public void GetSubPalettes(string sName, string [] palettes, int [] pos)
		{
			int nLen, nPtr;
			StringBuilder sb;
			string sPal;

			byte[] rgBuf = Load(sName,out sPal);
			if (rgBuf == null)
				return;

			nPtr = NUM_COLORS*3;
			nLen = rgBuf.Length;

			sb = new StringBuilder(20);
			for (int j=0;j<pos.Length;j++)
			{
				sb.Length = 0;
				nPtr++;

				while (nPtr < nLen && rgBuf[nPtr] != '.')
				{
					sb.Append((char)rgBuf[nPtr]);
					nPtr++;
				}

				if (pos[j] != -1)
					palettes[pos[j]] = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", sName, sb);

				nPtr+=45; //goto next string
			}
		}

		/// <summary>
		/// Only four-part names containing "DravoTec." get their assembly and resource base-name
		/// parts normalized. Other names are returned unchanged.
		/// </summary>
		static string FixPaletteName(string sName)
		{
			if (sName == null)
				return null;

			string[] sa = sName.Split('|');
			if (sa.Length != 4)
				return sName;

			if (sName.IndexOf("DravoTec.") < 0)
				return sName;

			sa[0] = SerializationHelper.NormalizeChartName(sa[0]);
			sa[1] = SerializationHelper.NormalizeChartName(sa[1]);
			sName = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}", (object[])sa);
			return sName;
		}

		/// <summary>
		/// Any name other than "Default", including null, counts as custom.
		/// </summary>
		static internal bool IsCustomPalette(string sPal)
		{
			return sPal != DefaultPaletteName;
		}

#region private data members
		const short NUM_COLORS = 49;
		const short NUM_SER_COLORS = 16;

		Color[] m_Colors;
		byte[] m_SeriesMap, m_Map;
		string m_sName;
		bool m_bUser;

		public const string DefaultPaletteName = "Default";
#endregion //private data members
	}
}
