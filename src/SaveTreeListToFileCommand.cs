/*
 * Exports the trees of a treatment unit to a semicolon-separated text file the user picks in a
 * save dialog. For each prediction unit it writes a header block of plot data, a column header
 * line, then one line per tree. Each tree line holds the tree's measurements, its per-hectare stem
 * count and the positions of all its visual representations in the visual forest.
 */
using System;
using System.IO;
using Teldevex.Galrivik.BaseLayer.CommandHandling;
using Teldevex.Galrivik.BaseLayer.Geometry2d;
using Teldevex.Galrivik.BaseLayer.UICommands;
using Teldevex.Galrivik.DomainLayer.Forest;
using Teldevex.Galrivik.DomainLayer.StandVis;
using SD = System.Drawing;

using System.Windows.Forms;
using Teldevex.Galrivik.DomainLayer.ProjectHandling;

namespace Teldevex.Galrivik.ApplicationLayer.StandVis 
{
	internal class SaveTreeListToFileCommand : CommandBase 
	{
		
		private Teldevex.Galrivik.DomainLayer.Forest.TreatmentUnit _treatmentUnit;
		private Teldevex.Galrivik.DomainLayer.StandVis.VisualForest _visualForest;
		private Teldevex.Galrivik.DomainLayer.ProjectHandling.Project _project;


		public SaveTreeListToFileCommand(Teldevex.Galrivik.DomainLayer.ProjectHandling.Project project, Teldevex.Galrivik.DomainLayer.Forest.TreatmentUnit treatmentUnit, Teldevex.Galrivik.DomainLayer.StandVis.VisualForest visualForest)
		{
			// All three arguments are required; Do reads from each of them without further null
			// checks.
			if(treatmentUnit==null)
				throw new ArgumentNullException("treatmentUnit");
			if(visualForest==null)
				throw new ArgumentNullException("visualForest");

			if(project==null)
				throw new ArgumentNullException("project");

			_project = project;
			_treatmentUnit=treatmentUnit;
			_visualForest=visualForest;
		}
		
		public override void Do() 
		{
			SaveFileDialog sfd= new SaveFileDialog();

			sfd.DefaultExt = "txt";
			sfd.AddExtension = true;
			sfd.Filter = "Text (*.txt)|*.txt";
	
		
			// The dialog opens in the project file's folder when the project has been saved to a
			// file.
			if (_project.FileName != null   && _project.FileName.Length > 0)
			{
				sfd.InitialDirectory = new FileInfo(_project.FileName).DirectoryName;
			}

			sfd.FileName = "Treelist.txt";

			sfd.Title = Localizer.ml_string(114, "Save treelist");
			if(DialogResult.OK==sfd.ShowDialog()) 
			{
				Stream s=sfd.OpenFile();
				StreamWriter sw=new StreamWriter(s);

				try
				{
					float yPos;
					float xPos;

					foreach(PredictionUnit plot in this._treatmentUnit.PredictionUnits)
					{
						sw.WriteLine("Treatment unit;" + this._treatmentUnit.Description);
						sw.WriteLine("Plot;" + plot.ToString());

						sw.WriteLine("TreatmentUnitGuid;" + this._treatmentUnit.OriginalTreatmentUnitGuid.ToString());
						sw.WriteLine("PredictionUnitGuid;" + plot.PredictionUnitGuid);
						sw.WriteLine("Plot area (prod, m2);" + plot.ProductivePlotArea);
						sw.WriteLine("Plot weight;" + plot.Weight);
						sw.WriteLine("Tree expansion factor;" + plot.TreeExpansionFactor);
						sw.WriteLine("Period;" + _treatmentUnit.CurrentPeriod.ToString());
						sw.Write("\r\n");



						sw.WriteLine("Id;Dbh (cm);Species;AgeBh;Height (dm);Volume (dm3);StemsOnPlot;StemsPerHa;TreeCategory;Positions [x*y];");

						foreach (Tree t in plot.Trees)
						{
							sw.Write(t.TreeGuid.ToString() + ";");			// Id
							sw.Write(t.Diameter.ToString("0.000") + ";");	// Dbh
							sw.Write(t.SpeciesGroup.ToString() + ";");		// Species
							sw.Write(t.AgeBH.ToString("0")+";");			// AgeBh
							sw.Write(t.Height.ToString("0.0") + ";");		// Height
							sw.Write(t.Volume.ToString("0.0") + ";");		// (Single-tree) volume over bark
							sw.Write(t.Stems.ToString("0.000") + ";");	    // Number of stems this tree records (e.g. number of Tree Expansion Factors)
							// Stems per hectare is expansion factor times plot weight times the
							// tree's stem count, e.g. 25 × 1 × 2 gives 50.0000.
							sw.Write((plot.TreeExpansionFactor * plot.Weight * t.Stems).ToString("0.0000") + ";");
							sw.Write(t.TreeCategory.ToString() + ";");

							// For each representation, the first value written is stem centre X
							// plus bounding box X, and the second is the visual forest height
							// minus centre Y plus bounding box Y. E.g. height 100, centre (20,
							// 30), box origin (1000, 500) gives "[1020*570] ".
							foreach (VisualTree vt in _visualForest.VisualTrees.getVisualTreeRepresentations(t))
							{
								// transf y coordinate to lowerleft based coords
								xPos = ( _visualForest.Size.Height - vt.Stem.Center.Y ) + _visualForest.PolygonBoundary.BoundingBox.Y;
								yPos = (vt.Stem.Center.X) + _visualForest.PolygonBoundary.BoundingBox.X;

								// Positions
								sw.Write("["+ yPos.ToString("0")
									+ "*"+ xPos.ToString("0")  +"] ");
							}
							sw.Write("\r\n");

						}

					
					}

					// Flushing is needed because the finally block closes only the underlying
					// stream, which would drop any text still buffered in the writer.
					sw.Flush();
				}
				finally
				{
					// The stream is closed even when writing fails.
					s.Close();
				}
			}
		}
	}
}
