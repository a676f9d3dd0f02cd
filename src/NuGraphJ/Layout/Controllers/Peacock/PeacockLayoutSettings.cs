/*
 * Holds the peacock layout's target edge length and style, with defaults, a copy constructor and a
 * text form. ToString writes "TargetLength=...;PeacockStyle=..." and TryParse reads that same form
 * back.
 */
using System;
using System.Text;
namespace i2.Notebook.NuGraphJ.Layout.Controllers.Peacock
{
	public class PeacockLayoutSettings : LayoutSettings
	{
		private double mTargetLength;
		private PeacockStyleEnum mPeacockStyle;

		public PeacockLayoutSettings()
			: base("Peacock Layout", "peacock")
		{
			this.mTargetLength = 80.0;
			this.mPeacockStyle = PeacockStyleEnum.NeoClassic;
		}

		public PeacockLayoutSettings(PeacockLayoutSettings settings)
			: base(settings)
		{
			this.mTargetLength = settings.TargetLength;
			this.mPeacockStyle = settings.PeacockStyle;
		}

		public double TargetLength
		{
			get { return this.mTargetLength; }
			set { this.mTargetLength = value; }
		}

		public PeacockStyleEnum PeacockStyle
		{
			get { return this.mPeacockStyle; }
			set { this.mPeacockStyle = value; }
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("TargetLength="); builder.Append(this.mTargetLength);
			builder.Append(";PeacockStyle="); builder.Append(this.mPeacockStyle.ToString());
			return builder.ToString();
		}

		/// <summary>
		/// Splits on '=' and ';' and requires exactly four parts, read as two name/value pairs; an
		/// unknown name or an unparsable value stops the loop and returns false. The out settings
		/// is always a fresh default instance and takes the parsed values only on success. Names
		/// are not checked for repeats, so TargetLength given twice passes with the later value and
		/// PeacockStyle keeps its default.
		/// </summary>
		public static bool TryParse(string settingsString, out PeacockLayoutSettings settings)
		{
			settings = new PeacockLayoutSettings();
			double targetLength = settings.TargetLength;
			PeacockStyleEnum peacockStyle = settings.PeacockStyle;
			char[] sep = new char[] { '=', ';' };
			string[] parts = i2.Notebook.NuGraphJ.Graphs.Serialization.TextUtilities.Split(settingsString, sep);
			if (parts.Length != 4)
			{
				return false;
			}
			Boolean done = true;
			for (int i = 0; i < parts.Length - 1; i += 2)
			{
				string name = parts[i];
				string value = parts[i + 1];
				if (name.Equals("TargetLength"))
				{
					done &= double.TryParse(value, out targetLength);
				}
				else if (name.Equals("PeacockStyle"))
				{
					done &= NgEnum.TryParse<PeacockStyleEnum>(value, peacockStyle, out peacockStyle);
				}
				else
				{
					done = false;
				}
				if (!done)
				{
					break;
				}
			}
			if (done)
			{
				settings.TargetLength = targetLength;
				settings.PeacockStyle = peacockStyle;
			}
			return done;
		}

	}
}
