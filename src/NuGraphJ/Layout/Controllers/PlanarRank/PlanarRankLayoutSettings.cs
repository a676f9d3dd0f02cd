/*
 * Holds the planar rank layout's spacing, boundary-edge choice, orientation and layer
 * justification, with defaults, a copy constructor and a text form. ToString writes six name=value
 * pairs joined by ';', and TryParse reads that same form back into a new instance.
 */
using System;
using System.Text;
using i2.Notebook.NuGraphJ.Layout.Enums;
namespace i2.Notebook.NuGraphJ.Layout.Controllers.PlanarRank
{
	public class PlanarRankLayoutSettings : LayoutSettings
	{
		private double mVertexSeparation;
		private double mLayerSeparation;

		private bool mSelectBoundary;
		private bool mAlternateBoundary;
		private LayoutOrientationEnum mLayoutOrientation;
		private LayerJustificationEnum mLayerJustification;

		/// <summary>
		/// Defaults: 80 between vertices and 80 between layers, SelectBoundary on,
		/// AlternateBoundary off, top-to-bottom orientation and middle justification.
		/// </summary>
		public PlanarRankLayoutSettings()
			: base("Planar Rank Layout", "planar-rank")
		{
			this.mVertexSeparation = 80.0;
			this.mLayerSeparation = 80.0;
			this.mSelectBoundary = true;
			this.mAlternateBoundary = false;
			this.mLayoutOrientation = LayoutOrientationEnum.TopToBottom;
			this.mLayerJustification = LayerJustificationEnum.Middle;
		}

		public PlanarRankLayoutSettings(PlanarRankLayoutSettings settings)
			: base(settings)
		{
			this.mVertexSeparation = settings.VertexSeparation;
			this.mLayerSeparation = settings.LayerSeparation;
			this.mSelectBoundary = settings.SelectBoundary;
			this.mAlternateBoundary = settings.AlternateBoundary;
			this.mLayoutOrientation = settings.LayoutOrientation;
			this.mLayerJustification = settings.LayerJustification;
		}

		public double VertexSeparation
		{
			get { return this.mVertexSeparation; }
			set { this.mVertexSeparation = value; }
		}

		public double LayerSeparation
		{
			get { return this.mLayerSeparation; }
			set { this.mLayerSeparation = value; }
		}

		/// <summary>
		/// Read by the planar rank controller: when true, the first edge in a component's edge
		/// selection becomes that layout's base edge.
		/// </summary>
		public bool SelectBoundary
		{
			get { return this.mSelectBoundary; }
			set { this.mSelectBoundary = value; }
		}

		/// <summary>
		/// Passed to the planar rank algorithm as BaseFlip.
		/// </summary>
		public bool AlternateBoundary
		{
			get { return this.mAlternateBoundary; }
			set { this.mAlternateBoundary = value; }
		}

		public LayoutOrientationEnum LayoutOrientation
		{
			get { return this.mLayoutOrientation; }
			set { this.mLayoutOrientation = value; }
		}

		public LayerJustificationEnum LayerJustification
		{
			get { return this.mLayerJustification; }
			set { this.mLayerJustification = value; }
		}

		/// <summary>
		/// With the defaults this gives
		/// VertexSeparation=80;LayerSeparation=80;SelectBoundary=True;AlternateBoundary=False;LayoutOrientation=TopToBottom;LayerJustification=Middle,
		/// with numbers written in the current culture.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("VertexSeparation="); builder.Append(this.mVertexSeparation);
			builder.Append(";LayerSeparation="); builder.Append(this.mLayerSeparation);

			builder.Append(";SelectBoundary="); builder.Append(this.mSelectBoundary);
			builder.Append(";AlternateBoundary="); builder.Append(this.mAlternateBoundary);
			builder.Append(";LayoutOrientation="); builder.Append(this.mLayoutOrientation.ToString());
			builder.Append(";LayerJustification="); builder.Append(this.mLayerJustification.ToString());
			return builder.ToString();
		}

		/// <summary>
		/// Needs exactly 12 parts after splitting on '=' and ';', that is six name/value pairs. The
		/// names may come in any order, but an unknown name or a failed value parse ends the loop
		/// with false. Values go into locals first and reach the fresh default settings only when
		/// every pair parsed, so on failure the out value holds defaults. A repeated name is not
		/// rejected: the later value wins and the setting it crowds out keeps its default.
		/// </summary>
		public static bool TryParse(string settingsString, out PlanarRankLayoutSettings settings)
		{
			settings = new PlanarRankLayoutSettings();
			double vertexSeparation = settings.VertexSeparation;
			double layerSeparation = settings.LayerSeparation;
			bool selectBoundary = settings.SelectBoundary;
			bool alternateBoundary = settings.AlternateBoundary;
			LayoutOrientationEnum layoutOrientation = settings.LayoutOrientation;
			LayerJustificationEnum layerJustification = settings.LayerJustification;
			char[] sep = new char[] { '=', ';' };
			string[] parts = i2.Notebook.NuGraphJ.Graphs.Serialization.TextUtilities.Split(settingsString, sep);
			if (parts.Length != 12)
			{
				return false;
			}
			Boolean done = true;
			for (int i = 0; i < parts.Length - 1; i += 2)
			{
				string name = parts[i];
				string value = parts[i + 1];
				if (name.Equals("VertexSeparation"))
				{
					// double.TryParse reads with the current culture, matching how ToString writes
					// the number.
					done &= double.TryParse(value, out vertexSeparation);
				}
				else if (name.Equals("LayerSeparation"))
				{
					done &= double.TryParse(value, out layerSeparation);
				}
				else if (name.Equals("SelectBoundary"))
				{
					// bool.TryParse accepts True or False in any letter case, so the
					// "True"/"False" written by ToString reads back.
					done &= bool.TryParse(value, out selectBoundary);
				}
				else if (name.Equals("AlternateBoundary"))
				{
					done &= bool.TryParse(value, out alternateBoundary);
				}
				else if (name.Equals("LayoutOrientation"))
				{
					done &= NgEnum.TryParse<LayoutOrientationEnum>(value, layoutOrientation, out layoutOrientation);
				}
				else if (name.Equals("LayerJustification"))
				{
					done &= NgEnum.TryParse<LayerJustificationEnum>(value, layerJustification, out layerJustification);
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
				settings.VertexSeparation = vertexSeparation;
				settings.LayerSeparation = layerSeparation;
				settings.SelectBoundary = selectBoundary;
				settings.AlternateBoundary = alternateBoundary;
				settings.LayoutOrientation = layoutOrientation;
				settings.LayerJustification = layerJustification;
			}
			return done;
		}

	}
}
