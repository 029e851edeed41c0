/*
 * Draws forest results in a ZedGraph chart. A result diagram has one point per result period. A
 * class diagram sorts the trees of a single period into age or diameter classes. The constructor
 * and two change events call CreateDiagram, which reuses the pane, sets the axes and title, and
 * has GenerateDiagram turn each Y column into point lists through generatePeriodContent or
 * generateClassContent, both reading values by reflection through getValue. The flags _copySeries
 * and _onlyCopiedSeries are set from the context menu and decide which curves GetPane keeps, so
 * saved series stay while the live series, always the last curve, is replaced.
 */
using Teldevex.Galrivik.BaseLayer.CommandHandling;
using Teldevex.Galrivik.BaseLayer.ConfigurationHandling;
using Teldevex.Galrivik.DomainLayer.Forest;
using Teldevex.Galrivik.DomainLayer.Forest.SpeciesClass;
using Teldevex.Galrivik.DomainLayer.ProjectHandling;
using Teldevex.Galrivik.BaseLayer.Reflection;
using Teldevex.Galrivik.DomainLayer.CommonForestModels;
using Teldevex.Galrivik.DomainLayer.Diagram;
using Teldevex.Galrivik.DomainLayer.StandVis.TreatmentHandling;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ZedGraph;


namespace Teldevex.Galrivik.ApplicationLayer.StandVis.Diagram {
    public class DiagramControl : UserControl, IDisposable {
        /// <summary>
        /// Project whose default Standard control category supplies the species class table; it is
        /// also watched for property changes.
        /// </summary>
        Project _project;
        /// <summary>
        /// Species group table (group per species, names, colours) taken from the project's default
        /// Standard category; replaced and the chart rebuilt when the project reports a different
        /// table.
        /// </summary>
        SpeciesClassControlTable _speciesClassControlTable;
        TreatmentManager _treatmentManager;
        IDiagram _diagram;
        /// <summary>
        /// One Result per period. generatePeriodContent yields one point per entry, so the count of
        /// entries sets the length of a result diagram's X data.
        /// </summary>
        List<Result> _results;
        /// <summary>
        /// Period shown by a class diagram and named in its title. It is reset from the treatment
        /// unit on change and moved by MovePrev and MoveNext.
        /// </summary>
        int _currentPeriod;
        /// <summary>
        /// True once the user has saved a series: GetPane then removes only the last, live curve
        /// instead of clearing the pane, so saved curves survive redraws.
        /// </summary>
        bool _copySeries;
        /// <summary>
        /// True while the live curve is hidden and only saved series are shown; CreateDiagram then
        /// leaves the pane untouched.
        /// </summary>
        bool _onlyCopiedSeries;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Twenty series colours. Result diagram columns take them by column index, and the copy
        /// dialog suggests one by curve count modulo the length.
        /// </summary>
        protected Color[] _colors = new Color[] { Color.Green, Color.Red, Color.Blue, Color.Yellow, Color.Firebrick, Color.YellowGreen, 
            Color.Purple, Color.Orange, Color.LightBlue, Color.LightGoldenrodYellow, Color.Azure, Color.Coral, Color.DarkBlue, Color.DarkSeaGreen,
		Color.LightSalmon, Color.GreenYellow, Color.Orchid, Color.RosyBrown, Color.Sienna, Color.SpringGreen };

        public DiagramControl() {
            InitializeComponent();
        }

        /// <summary>
        /// Results are copied only when a treatment unit and a project exist; otherwise _results
        /// stays null and GenerateDiagram draws axes and title but no curves.
        /// </summary>
        public DiagramControl(Project project, TreatmentManager treatmentManager, IDiagram diagram) {
            InitializeComponent();

            _project = project;
            ControlCategory standardCategory = ControlCategory.GetDefault(_project, ControlCategoryType.Standard);
            _speciesClassControlTable = (SpeciesClassControlTable)standardCategory.GetControlTable(typeof(SpeciesClassControlTable));

            _treatmentManager = treatmentManager;
            _diagram = diagram;
            _currentPeriod = _treatmentManager.TreatmentUnit != null ? _treatmentManager.TreatmentUnit.CurrentPeriod : 0;
            if (_treatmentManager.TreatmentUnit != null && _project != null) {
                _results = _treatmentManager.TreatmentUnit.CopyResults(_treatmentManager.GetExpectedResultTypes());
            }
            // Both handlers are removed again in Dispose(bool).
            _treatmentManager.TreatmentUnitChanged += _treatmentManager_TreatmentUnitChanged;
            _project.PropertyChanged += _project_PropertyChanged;

            CreateDiagram();

            _copySeries = false;
            _onlyCopiedSeries = false;
        }

        /// <summary>
        /// A new treatment unit resets the displayed period to that unit's current period and takes
        /// the results carried by the event before redrawing.
        /// </summary>
        private void _treatmentManager_TreatmentUnitChanged(object sender, TreatmentManager.TreatmentUnitEventArgs e) {
            _currentPeriod = e.TreatmentUnit.CurrentPeriod;
            _results = e.Results;
            CreateDiagram();
        }

        /// <summary>
        /// The table is looked up again on every project property change, but the chart is rebuilt
        /// only when the sender is a ControlCategory and the table differs from the held one.
        /// </summary>
        private void _project_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            SpeciesClassControlTable updatedSpeciesClass = (SpeciesClassControlTable)ControlCategory.GetDefault(_project, ControlCategoryType.Standard).GetControlTable(typeof(SpeciesClassControlTable));
            if (sender is ControlCategory && updatedSpeciesClass != _speciesClassControlTable) {
                _speciesClassControlTable = updatedSpeciesClass;
                CreateDiagram();
            }
        }

        void IDisposable.Dispose() {
            base.Dispose();
        }

        private void DiagramControl_Load(object sender, EventArgs e) {
        }

        /// <summary>
        /// Order matters: GetPane prunes curves first, the axes and header are set, GenerateDiagram
        /// adds curves, and only then do the axis scales get recomputed and the control repainted.
        /// </summary>
        private void CreateDiagram() {
            zedGraphControl1.Show();
            // With only saved series on show, redrawing would put the live curve back, so the pane
            // is left as it is.
            if (_onlyCopiedSeries) {
                return;
            }
            GraphPane pane = GetPane();
            GenerateXAxis(pane);
            GenerateYAxis(pane);
            GenerateHeader(pane);
            GenerateDiagram(pane);
            pane.YAxis.MajorGrid.IsVisible = true;
            pane.YAxis.MinorGrid.IsVisible = true;
            zedGraphControl1.AxisChange();
            // pane.AxisChange is given a Graphics made from this control; it is disposed right
            // after use.
            Graphics g = this.CreateGraphics();
            pane.AxisChange(g);
            g.Dispose();
            zedGraphControl1.Refresh();
        }

        private void GenerateHeader(GraphPane pane) {
            // A class diagram shows a single period, so its title names it, e.g. "Diameter
            // distribution, period 3".
            if (_diagram.SupportsClasses()) {
                pane.Title.Text = _diagram.Header + ", period " + _currentPeriod;
            } else {
                pane.Title.Text = _diagram.Header;
            }
        }

        /// <summary>
        /// The first call creates and installs a fresh pane. Later calls reuse the existing pane so
        /// axis settings and saved series carry over.
        /// </summary>
        private GraphPane GetPane() {
            if (zedGraphControl1.GraphPane == null) {
                GraphPane originalPane = new GraphPane();
                zedGraphControl1.GraphPane = originalPane;
                return originalPane;
            } else {
                GraphPane pane = zedGraphControl1.GraphPane;
                // With saved series, the last curve is the live one from the previous draw and is
                // dropped so GenerateDiagram can append its replacement. When only saved series
                // are shown, that curve was already removed.
                if (_copySeries) {
                    if (!_onlyCopiedSeries) {
                        pane.CurveList.RemoveAt(pane.CurveList.Count - 1);
                    }
                } else {
                    pane.CurveList.Clear();
                }
                return pane;
            }
        }

        private void GenerateXAxis(GraphPane pane) {
            // Bar types start the X axis at -1, so that in a linear period chart the bar at x 0 is
            // not drawn on the axis edge.
            if (_diagram.ChartType == ChartType.Bar || _diagram.ChartType == ChartType.StackedBarChart) {
                pane.XAxis.Scale.Min = -1;
            } else {
                pane.XAxis.Scale.Min = 0;
            }
            if (_diagram.SupportsClasses()) {
                // Zero classes or a zero class width fall back to 10, the same defaults
                // generateClassContent uses, so labels and bins match.
                int classes = _diagram.Classes == 0 ? 10 : _diagram.Classes;
                int width = _diagram.ClassWidth == 0 ? 10 : _diagram.ClassWidth;
                string[] labels = new string[classes];
                for (int i = 0; i < labels.Length; i++) {
                    // Label i covers i*width up to (i+1)*width-1. With width 10 this gives "0-9",
                    // "10-19" and so on.
                    labels[i] = Convert.ToString(i * width) + "-" + Convert.ToString(((i + 1) * width) - 1);
                }
                // The last class is open-ended because generateClassContent puts every larger
                // value into it: with 10 classes of width 10 the last label "90-99" becomes "90-".
                labels[labels.Length - 1] = labels[labels.Length - 1].Substring(0, labels[labels.Length - 1].IndexOf("-") + 1);
                pane.XAxis.MajorTic.IsBetweenLabels = true;
                pane.XAxis.Scale.TextLabels = labels;
                pane.XAxis.Type = AxisType.Text;
            } else {
                // Without a treatment unit the period axis runs to 20. MajorStep 1 gives one tick
                // per period.
                pane.XAxis.Scale.Max = (_treatmentManager.TreatmentUnit == null ? 20 : _treatmentManager.TreatmentUnit.PlanningHorizon);
                pane.XAxis.Scale.MajorStep = 1;
                pane.XAxis.Scale.MaxAuto = false;
            }
            pane.XAxis.Title.Text = _diagram.XAxisLabel;
        }

        private void GenerateYAxis(GraphPane pane) {
            pane.YAxis.Scale.Min = 0;
            pane.YAxis.Scale.MaxAuto = true;
            pane.YAxis.Title.Text = _diagram.YAxisLabel;
        }

        /// <summary>
        /// Each Y column is split into one or more series, by user species groups, by a single
        /// species or as a whole. Each series becomes a point list and is added to the pane; the
        /// bar type is set last.
        /// </summary>
        private void GenerateDiagram(GraphPane pane) {
            TreatmentUnit t = _treatmentManager.TreatmentUnit;
            if (t == null || _results == null) {
                return;
            }
            // Read fresh from the project on each draw rather than from _speciesClassControlTable.
            SpeciesClassControlTable speciesClass = (SpeciesClassControlTable)ControlCategory.GetDefault(_project, ControlCategoryType.Standard).GetControlTable(typeof(SpeciesClassControlTable));

            // Only non-class line and scatter charts merge Before and After values of the same
            // property into a single series.
            bool y2Labelled = !_diagram.SupportsClasses() && (_diagram.ChartType == ChartType.LineChart || _diagram.ChartType == ChartType.ScatterPlot);
            List<PropertyInfo> labelledYAxis = new List<PropertyInfo>();

            bool multipleYAxisColumns = _diagram.YAxisColumns.Count > 1;

            for (int colI = 0; colI < _diagram.YAxisColumns.Count; colI++) {
                Column yAxisColumn = _diagram.YAxisColumns[colI];
                if (_diagram.SupportsClasses()) {
                    // Each column plots its own per-tree array: Volume the trees' volumes,
                    // NoOfStems their stems. Any other property is rejected.
                    if (yAxisColumn.Property.Name == "Volume") {
                        yAxisColumn = new Column(typeof(Tree).GetProperty("VolumeArray"), null, TreatmentUnitResultType.UsersChoise);
                    } else if (yAxisColumn.Property.Name == "NoOfStems") {
                        yAxisColumn = new Column(typeof(Tree).GetProperty("StemsArray"), null, TreatmentUnitResultType.UsersChoise);
                    } else {
                        throw new GalrivikConfigurationErrorException(Localizer.ml_string(103, "The column cannot be used  in a classdiagram"));
                    }
                }
                // Only double, float, their arrays and read-only collections, or SpeciesCollection
                // properties can be plotted. Any other type returns from the whole method, so
                // later columns get no series and SetPaneItemType is not called.
                PropertyInfo piY = yAxisColumn.Property;
                Type t2 = HGeneric.ConvertNullableToUnderlyingType(piY.PropertyType);
                if (t2 != typeof(double) && t2 != typeof(SpeciesCollection) && t2 != typeof(double[]) && t2 != typeof(System.Collections.ObjectModel.ReadOnlyCollection<double>) &&
                    t2 != typeof(float) && t2 != typeof(float[]) && t2 != typeof(System.Collections.ObjectModel.ReadOnlyCollection<float>)) {
                    return;
                }
                // Result diagrams need the property's declaring type to carry
                // TreatmentUnitResultAttribute; columns without it are skipped. Class diagrams use
                // Tree arrays and skip this test.
                TreatmentUnitResultAttribute att = (TreatmentUnitResultAttribute)Attribute.GetCustomAttribute(piY.DeclaringType, typeof(TreatmentUnitResultAttribute));
                if (att != null || _diagram.SupportsClasses()) {
                    if (y2Labelled) {
                        if (yAxisColumn.TreatmentUnitResultType == TreatmentUnitResultType.Before || yAxisColumn.TreatmentUnitResultType == TreatmentUnitResultType.After) {
                            // Two columns on one property, one Before and one After, produce one
                            // series: the first column draws both, and the second is skipped here.
                            if (labelledYAxis.Contains(piY)) {
                                // Save only the first column as a designated before/after column. By not having the reoccurring 
                                // after/before columns we can set the chartdata correctly.
                                continue;
                            } else {
                                labelledYAxis.Add(piY);
                            }
                        }
                    }

                    int[][] gList;
                    string[] names;
                    Color[] colors;

                    // Groups maps each species index to a group number. E.g. Groups {0,1,0} with
                    // two groups gives gList {0,2} and {1}. Each group becomes one series in the
                    // table's own colour.
                    if (yAxisColumn.UseUserDefinedSpeciesGroups) {
                        gList = new int[speciesClass.NumGroups][];
                        names = new string[speciesClass.NumGroups];
                        colors = speciesClass.Colors;
                        for (int i = 0; i < speciesClass.NumGroups; i++) {
                            List<int> l = new List<int>();
                            for (int k = 0; k < speciesClass.Groups.Length; k++) {
                                if (speciesClass.Groups[k] == i) {
                                    l.Add(k);
                                }
                            }
                            gList[i] = l.ToArray();
                            // With several Y columns the group name is prefixed by the column name
                            // so series stay distinguishable in the legend.
                            names[i] = (multipleYAxisColumns ? yAxisColumn.FriendlyNameWithoutResultType + " " : "") + speciesClass.Names[i];
                        }
                    } else if (yAxisColumn.Species == null) {
                        // A null entry tells generatePeriodContent to read the property without a
                        // species index.
                        gList = new int[1][] { null };
                        // In class mode the substituted Tree column's name has "Array" removed,
                        // e.g. "VolumeArray" becomes "Volume".
                        names = new string[] { _diagram.SupportsClasses() && yAxisColumn.FriendlyName.IndexOf("Array") > 0 ? yAxisColumn.FriendlyName.Replace("Array", "") : yAxisColumn.FriendlyNameWithoutResultType };
                        colors = new Color[] { _colors[colI] };
                    } else {
                        gList = new int[1][] { new int[] { (int)yAxisColumn.Species.Value } };
                        names = new string[] { yAxisColumn.FriendlyNameWithoutResultType };
                        colors = new Color[] { _colors[colI] };
                    }

                    for (int gListIndex = 0; gListIndex < gList.Length; gListIndex++) {
                        ZedGraph.PointPairList ppList = new ZedGraph.PointPairList();
                        double?[] contentBefore = null;
                        double?[] contentAfter = null;

                        if (!_diagram.SupportsClasses()) {
                            if (y2Labelled) {
                                if (yAxisColumn.TreatmentUnitResultType == TreatmentUnitResultType.Before || yAxisColumn.TreatmentUnitResultType == TreatmentUnitResultType.After) {
                                    // Before and After are read through copies of the column that
                                    // differ only in result type, giving two value arrays of equal
                                    // length.
                                    Column yAxisColumn1 = new Column(yAxisColumn, TreatmentUnitResultType.Before);
                                    contentBefore = generatePeriodContent(t, yAxisColumn1, piY, gList, gListIndex);
                                    Column yAxisColumn2 = new Column(yAxisColumn, TreatmentUnitResultType.After);
                                    contentAfter = generatePeriodContent(t, yAxisColumn2, piY, gList, gListIndex);
                                } else {
                                    contentBefore = generatePeriodContent(t, yAxisColumn, piY, gList, gListIndex);
                                }
                            } else {
                                contentBefore = generatePeriodContent(t, yAxisColumn, piY, gList, gListIndex);
                            }
                        } else {
                            // Class content ignores gList: it bins all trees of the current
                            // period, one value per class.
                            contentBefore = generateClassContent(t, yAxisColumn, piY, _diagram.XAxisType);
                        }

                        for (int i = 0; i < contentBefore.Length; i++) {
                            // Missing values plot as 0. When After values exist, each x gets two
                            // points, Before then After, e.g. (2,100) and (2,60), so the line
                            // drops vertically at a treatment.
                            ppList.Add(i, contentBefore[i] ?? 0);
                            if (contentAfter != null && contentAfter[i] != null) {
                                ppList.Add(i, (double)contentAfter[i]);
                            }
                        }

                        // Gradient fill is used only for series that are not user species groups;
                        // group series keep their table colour as given.
                        AddPaneItem(pane, _diagram.ChartType, names[gListIndex], ppList, colors[gListIndex], !(yAxisColumn.UseUserDefinedSpeciesGroups));
                    }
                }
            }
            SetPaneItemType(pane, _diagram.ChartType);
        }

        /// <summary>
        /// Returns one value per period: for result i, the items of the property's declaring type
        /// from the Before, After or Treatment list, with NaN counted as 0. A species group sums
        /// its species; without one the value is read directly.
        /// </summary>
        private double?[] generatePeriodContent(TreatmentUnit t, Column yAxisColumn, PropertyInfo piY, int[][] speciesGroups, int i) {
            // Entries stay null for periods where no item yields a value, and GenerateDiagram
            // plots those as 0.
            double?[] done = new double?[_results.Count];
            // Foreach resultitem
            for (int resultIndex = 0; resultIndex < _results.Count; resultIndex++) {
                object[] resultItems;
                if (yAxisColumn.TreatmentUnitResultType == TreatmentUnitResultType.Before) {
                    resultItems = _results[resultIndex].Before(piY.DeclaringType);
                } else if (yAxisColumn.TreatmentUnitResultType == TreatmentUnitResultType.After) {
                    resultItems = _results[resultIndex].After(piY.DeclaringType);
                } else {
                    resultItems = _results[resultIndex].Treatment(piY.DeclaringType);
                }

                // Loop all resultitems
                foreach (object resultItem in resultItems) {
                    if (resultItem != null) { // resultItem could be null, generating no content for this result item.
                        if (speciesGroups[i] != null) {
                            for (int gI = 0; gI < speciesGroups[i].Length; gI++) {
                                // A period with at least one non-null item and a non-empty group
                                // starts at 0, even if every species value is missing.
                                if (done[resultIndex] == null) {
                                    done[resultIndex] = 0;
                                }
                                // The stored int is cast back to SpeciesGroupCode so getValue
                                // indexes the SpeciesCollection.
                                double? doneValue = getValue(resultItem, piY, (SpeciesGroupCode)speciesGroups[i][gI]);
                                double doneValueToBeAdded = doneValue ?? 0;
                                done[resultIndex] += double.IsNaN(doneValueToBeAdded) ? 0 : doneValueToBeAdded;
                            }
                        } else {
                            // Here speciesGroups[i] is null, so getValue takes the plain double
                            // branch.
                            double? value = getValue(resultItem, piY, speciesGroups[i]);
                            if (value.HasValue) {
                                done[resultIndex] = (done[resultIndex] ?? 0) + (double.IsNaN(value.Value) ? 0 : value.Value);
                            }
                        }
                    }
                }
            }

            return done;
        }

        /// <summary>
        /// Bins trees for _currentPeriod into fixed-width classes of the X property and sums the
        /// weighted Y value per class. Classes that receive no tree stay null.
        /// </summary>
        private double?[] generateClassContent(TreatmentUnit t, Column yAxisColumn, PropertyInfo piY, XAxisColumnType xAxisColumnType) {
            int period = _currentPeriod;
            int classes = _diagram.Classes == 0 ? 10 : _diagram.Classes;
            int classWidth = _diagram.ClassWidth == 0 ? 10 : _diagram.ClassWidth;
            Column xAxisColumnForClassDiagram = createXAxisColumnForClassDiagram(xAxisColumnType, yAxisColumn);
            PropertyInfo piX = xAxisColumnForClassDiagram.Property;
            double?[] retArr = new double?[classes];
            foreach (PredictionUnit p in t.PredictionUnits) {
                foreach (Tree tree in p.Trees) {
                    if (tree.TreeCategoryArray[period] < TreeCategory.Cut) { // Only include trees who has not been Cut (32). TreeCategory.Cut == 32 is still alive because it is the removalfelled category that is in use
                        // X and Y are both read from per-period Tree arrays at the displayed
                        // period. A NaN X falls into class 0.
                        double xValue = getValue(tree, piX, _currentPeriod) ?? 0;
                        // Values past the last class are clamped into it: with 10 classes of width
                        // 10, an X of 37 goes to class 3 and an X of 250 to class 9.
                        int classCode = Math.Min(classes - 1, (int)((double.IsNaN(xValue) ? 0 : xValue) / classWidth));
                        double yValue = getValue(tree, piY, _currentPeriod) ?? 0;
                        if (retArr[classCode] == null) {
                            retArr[classCode] = 0;
                        }
                        // Stems are weighted by expansion factor and weight. E.g. 2 stems, factor
                        // 5 and weight 1 add 10. Volume is also multiplied by the tree's stems and
                        // by 0.001. Any other property uses stems, factor and weight.
                        retArr[classCode] += (piY.Name == "StemsArray") ? (double.IsNaN(yValue) ? 0 : yValue) * p.TreeExpansionFactor * p.Weight :
                            (piY.Name == "VolumeArray") ? (double.IsNaN(yValue) ? 0 : yValue) * tree.Stems * p.TreeExpansionFactor * p.Weight * 0.001 :
                                (double.IsNaN(yValue) ? 0 : yValue) * tree.Stems * p.TreeExpansionFactor * p.Weight;
                                
                    }
                }
            }
            return retArr;

        }

        /// <summary>
        /// The X property is AgeArray for age diagrams and DiameterArray for every other X type. It
        /// keeps the Y column's species and result type.
        /// </summary>
        private Column createXAxisColumnForClassDiagram(XAxisColumnType xAxisType, Column yAxisColumn) {
            // Case based sorting of data into classes
            PropertyInfo piX;
            Type t = typeof(Tree);
            if (xAxisType == XAxisColumnType.Age) {
                piX = t.GetProperty("AgeArray");
            } else {
                piX = t.GetProperty("DiameterArray");
            }
            return new Column(piX, yAxisColumn.Species, yAxisColumn.TreatmentUnitResultType);
        }

        /// <summary>
        /// Gets the value from the resultunit at the right column with the right species/ period/ index
        /// </summary>
        /// <param name="data"></param>
        /// <param name="pi"></param>
        /// <param name="index">either the index in the array or a SpeciesGroupCode</param>
        /// <returns></returns>
        private double? getValue(object data, PropertyInfo pi, object index) {
            // Supported pairs: SpeciesCollection with a SpeciesGroupCode, an array or read-only
            // collection with an int position, and a double with a null index. Any other pairing
            // throws.
            Type t2 = HGeneric.ConvertNullableToUnderlyingType(pi.PropertyType);
            if (t2 == typeof(SpeciesCollection) && index is SpeciesGroupCode) {
                SpeciesCollection sc = (SpeciesCollection)pi.GetValue(data, null);
                // A null SpeciesCollection gives no value, not zero.
                if (sc == null) {
                    return null;
                }
                return sc[(SpeciesGroupCode)index];
            } else if (t2 == typeof(double[]) && index is int) {
                double[] arr = (double[])pi.GetValue(data, null);
                return arr[(int)index];
            } else if (t2 == typeof(float[]) && index is int) {
                float[] arr = (float[])pi.GetValue(data, null);
                return Convert.ToDouble(arr[(int)index]);
            } else if (t2 == typeof(double) && index == null) { // index == null test that not arrays uses array properties
                // A Nullable<double> property may return null. A plain double is unboxed, so it
                // always yields a value.
                if (pi.PropertyType.IsGenericType) {
                    return (double?)pi.GetValue(data, null);
                } else {
                    return (double)pi.GetValue(data, null);
                }
            } else if (t2 == typeof(System.Collections.ObjectModel.ReadOnlyCollection<double>) && index is int) {
                System.Collections.ObjectModel.ReadOnlyCollection<double> col = (System.Collections.ObjectModel.ReadOnlyCollection<double>)pi.GetValue(data, null);
                return col[(int)index];
            } else if (t2 == typeof(System.Collections.ObjectModel.ReadOnlyCollection<float>) && index is int) {
                System.Collections.ObjectModel.ReadOnlyCollection<float> col = (System.Collections.ObjectModel.ReadOnlyCollection<float>)pi.GetValue(data, null);
                return Convert.ToDouble(col[(int)index]);
            }
            throw new ApplicationException("Unexpected combination of property and index");
        }

        /*
         *  This methods adds pane items to the zedgraph. This part of the process might need some extra though when it comes to 
         *  removing the graphs that is not a diagram after the refactoring. The list of what is allowed should allow pie charts
         *  etc in the future.
            ChartType.Bar
            ChartType.StackedBarChart
            ChartType.LineChart
            ChartType.ScatterPlot
         * 
         */
        protected void AddPaneItem(GraphPane pane, ChartType chartType, string label, PointPairList ppList, System.Drawing.Color color, bool customFill) {
            // Other chart types add no curve.
            switch (chartType) {
                case ChartType.Bar:
                case ChartType.StackedBarChart:
                    BarItem ctrlItem = pane.AddBar(label, ppList, color);
                    if (customFill) {
                        // The brush fades the series colour to white over a 20 by 10 span,
                        // repeating across the bar.
                        ctrlItem.Bar.Fill = new ZedGraph.Fill(new System.Drawing.Drawing2D.LinearGradientBrush(
                            new Point(0, 0), new Point(20, 10), color, Color.White));
                    }
                    break;
                case ChartType.LineChart:
                    LineItem ctrlitem = pane.AddCurve(label, ppList, color);
                    break;
                case ChartType.ScatterPlot:
                    // Scatter points are drawn as diamonds without connecting lines, and the
                    // symbols are filled Firebrick whatever the series colour.
                    LineItem lctrlitem = pane.AddCurve(label, ppList, color, SymbolType.Diamond);
                    lctrlitem.Line.IsVisible = false;
                    lctrlitem.Symbol.Border.IsVisible = false;
                    lctrlitem.Symbol.Fill = new ZedGraph.Fill(System.Drawing.Color.Firebrick);
                    break;
            }
        }

        /// <summary>
        /// Cluster puts bars of different series side by side; Stack piles them. Line and scatter
        /// charts leave the bar setting as it is.
        /// </summary>
        protected void SetPaneItemType(GraphPane pane, ChartType chartType) {
            switch (chartType) {
                case ChartType.Bar:
                    pane.BarSettings.Type = BarType.Cluster;
                    break;
                case ChartType.StackedBarChart:
                    pane.BarSettings.Type = BarType.Stack;
                    break;
            }
        }

        // Context menu of diagram
        private void zedGraphControl1_ContextMenuBuilder(ZedGraphControl sender, ContextMenuStrip menuStrip, Point mousePt, ZedGraphControl.ContextMenuObjectState objState) {
            // Period browsing is offered only for class diagrams. Previous needs a period above 0;
            // Next needs one below the treatment unit's current period.
            if (_diagram.SupportsClasses()) {
                ToolStripMenuItem itmPrev = new ToolStripMenuItem();
                itmPrev.Name = "Previous Period";
                itmPrev.Tag = "Previous Period";
                itmPrev.Text = "Previous Period";
                itmPrev.Click += new System.EventHandler(this.itmPrev_Click);
                ToolStripMenuItem itmNext = new ToolStripMenuItem();
                itmNext.Name = Localizer.ml_string(28, "Next Period");
                itmNext.Tag = Localizer.ml_string(28, "Next Period");
                itmNext.Text = Localizer.ml_string(28, "Next Period");
                itmNext.Click += new System.EventHandler(this.itmNext_Click);

                itmPrev.Enabled = _currentPeriod > 0 && _treatmentManager.TreatmentUnit != null;
                itmNext.Enabled = _treatmentManager.TreatmentUnit != null && _currentPeriod < _treatmentManager.TreatmentUnit.CurrentPeriod;

                menuStrip.Items.Add(new ToolStripSeparator());
                menuStrip.Items.Add(itmPrev);
                menuStrip.Items.Add(itmNext);
            }
            // Saving needs a last series: a diagram without data has no curve to save.
            if (copySeriesAllowed() && zedGraphControl1.GraphPane.CurveList.Count > 0) {
                menuStrip.Items.Add(new ToolStripSeparator());

                ToolStripMenuItem itmCopySeries = new ToolStripMenuItem();
                itmCopySeries.Text = Localizer.ml_string(92, "Save last data series"); //Save last data series;
                itmCopySeries.Click += new System.EventHandler(this.itmCopySeries_Click);
                menuStrip.Items.Add(itmCopySeries);

                // Clearing and show-only need a saved series: more than one curve, or the live
                // curve already hidden. Clearing is not offered while the live curve is hidden.
                if (zedGraphControl1.GraphPane.CurveList.Count > 1 || _onlyCopiedSeries) {
                    if (!_onlyCopiedSeries) {
                        ToolStripMenuItem itmClearSeries = new ToolStripMenuItem();
                        itmClearSeries.Text = Localizer.ml_string(93, "Clears all saved data series"); //Clears all saved data series;
                        itmClearSeries.Click += new System.EventHandler(this.itmClearSeries_Click);
                        menuStrip.Items.Add(itmClearSeries);
                    }

                    ToolStripMenuItem itmShowOnlyCopiedSeries = new ToolStripMenuItem();
                    itmShowOnlyCopiedSeries.Text = _onlyCopiedSeries ? Localizer.ml_string(94, "Show all data series") : Localizer.ml_string(95, "Show only copied data series"); //Show only copied data series/ Show all data series;
                    itmShowOnlyCopiedSeries.Click += new System.EventHandler(this.itmShowOnlyCopiedSeries_Click);
                    menuStrip.Items.Add(itmShowOnlyCopiedSeries);
                }
            }
        }

        /// <summary>
        /// Saving is allowed for a single Y column that is not a user species group chart, or for a
        /// line or scatter chart of two Before/After columns on one property. Class diagrams,
        /// stacked bars and diagrams with X columns are excluded first.
        /// </summary>
        private bool copySeriesAllowed() {
            if (_diagram.SupportsClasses()) {
                return false;
            }
            if (_diagram.ChartType == ChartType.StackedBarChart) {
                return false;
            }
            if (_diagram.XAxisColumns != null && _diagram.XAxisColumns.Count >= 1) {
                return false;
            }
            if (_diagram.YAxisColumns.Count == 1 && _diagram.YAxisColumns[0].UseUserDefinedSpeciesGroups) {
                return false;
            }
            // This two-column case must be checked before the rule below, which would reject any
            // count other than one.
            if (_diagram.YAxisColumns.Count == 2) {
                if (_diagram.ChartType == ChartType.LineChart || _diagram.ChartType == ChartType.ScatterPlot) {
                    if (_diagram.YAxisColumns[0].Property == _diagram.YAxisColumns[1].Property) {
                        if (_diagram.YAxisColumns[0].TreatmentUnitResultType == TreatmentUnitResultType.Before ||
                            _diagram.YAxisColumns[0].TreatmentUnitResultType == TreatmentUnitResultType.After) {
                            if (_diagram.YAxisColumns[1].TreatmentUnitResultType == TreatmentUnitResultType.Before ||
                                _diagram.YAxisColumns[1].TreatmentUnitResultType == TreatmentUnitResultType.After) {
                                return true;
                            }

                        }
                    }
                }
            }
            if (_diagram.YAxisColumns.Count != 1) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Toggles the live curve. Showing all calls GetPane while _onlyCopiedSeries is still true,
        /// so no saved curve is removed before GenerateDiagram appends the live one; the flag is
        /// reset only after.
        /// </summary>
        private void itmShowOnlyCopiedSeries_Click(object sender, EventArgs e) {
            if (_onlyCopiedSeries) {
                GraphPane pane = GetPane();
                GenerateDiagram(pane);
                zedGraphControl1.Refresh();
                _onlyCopiedSeries = false;
            } else {
                // Hiding removes the live curve, always the last, and leaves the saved ones in
                // place.
                zedGraphControl1.GraphPane.CurveList.RemoveAt(zedGraphControl1.GraphPane.CurveList.Count - 1);
                zedGraphControl1.Refresh();
                _onlyCopiedSeries = true;
            }
        }

        // Removes all copied series from the chart
        private void itmClearSeries_Click(object sender, System.EventArgs e) {
            // Curves are removed from the front until one remains, so only the live curve at the
            // end survives.
            while (zedGraphControl1.GraphPane.CurveList.Count > 1) {
                zedGraphControl1.GraphPane.CurveList.RemoveAt(0);
            }
            zedGraphControl1.Refresh();
            _copySeries = false;
            _onlyCopiedSeries = false;
        }

        // Saves/ Copies the last series
        private void itmCopySeries_Click(object sender, System.EventArgs e) {
            CurveList curveList = zedGraphControl1.GraphPane.CurveList;
            int numCurves = curveList.Count;
            CurveItem current = curveList[numCurves - 1];
            CopySeriesDialog csd = new CopySeriesDialog();
            // The suggested colour comes from the curve count, starting over after the 20 colours.
            csd.SeriesColor = _colors[numCurves % _colors.Length];
            csd.SeriesName = current.Label.Text;
            if (csd.ShowDialog() == DialogResult.OK) {
                // Bars take the colour through a new gradient fill; lines and symbols take it
                // through the curve colour.
                if (current.IsBar) {
                    ((BarItem)current).Bar.Fill = new ZedGraph.Fill(new System.Drawing.Drawing2D.LinearGradientBrush(
                            new Point(0, 0), new Point(20, 10), csd.SeriesColor, Color.White));
                    ((BarItem)current).Label.Text = csd.SeriesName;
                } else {
                    current.Color = csd.SeriesColor;
                    current.Label.Text = csd.SeriesName;
                }
                // Setting _copySeries makes later redraws replace only the last curve, so the
                // curve just saved is kept.
                _copySeries = true;
                _onlyCopiedSeries = false;
                GenerateDiagram(zedGraphControl1.GraphPane);
                zedGraphControl1.Refresh();
            }
        }

        #region NextPrev period
        private void itmPrev_Click(object sender, System.EventArgs e) {
            MovePrev();
        }

        /// <summary>
        /// Steps back one period, never below 0, and redraws.
        /// </summary>
        public void MovePrev() {
            _currentPeriod = Math.Max(0, _currentPeriod -= 1);
            CreateDiagram();
        }

        private void itmNext_Click(object sender, System.EventArgs e) {
            MoveNext();
        }

        /// <summary>
        /// Steps forward one period, never past the treatment unit's current period: at period 3 of
        /// 3 it stays at 3.
        /// </summary>
        public void MoveNext() {
            _currentPeriod = Math.Min(_treatmentManager.TreatmentUnit.CurrentPeriod, _currentPeriod += 1);
            CreateDiagram();
        }
        #endregion

        /// <summary>
        /// Besides disposing components, removes the handlers added in the constructor and drops
        /// the references, so the treatment manager and project no longer reach this control
        /// through their events.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
            if (_treatmentManager != null) {
                _treatmentManager.TreatmentUnitChanged -= _treatmentManager_TreatmentUnitChanged;
                _treatmentManager = null;
            }
            
            if (_project != null)
            {
                _project.PropertyChanged -= _project_PropertyChanged;
                _project = null;
            }                
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagramControl));
            this.zedGraphControl1 = new ZedGraph.ZedGraphControl();
            this.SuspendLayout();
            // 
            // zedGraphControl1
            // 
			resources.ApplyResources(this.zedGraphControl1, "zedGraphControl1");
            this.zedGraphControl1.Name = "zedGraphControl1";
            this.zedGraphControl1.ScrollGrace = 0D;
            this.zedGraphControl1.ScrollMaxX = 0D;
            this.zedGraphControl1.ScrollMaxY = 0D;
            this.zedGraphControl1.ScrollMaxY2 = 0D;
            this.zedGraphControl1.ScrollMinX = 0D;
            this.zedGraphControl1.ScrollMinY = 0D;
            this.zedGraphControl1.ScrollMinY2 = 0D;
            this.zedGraphControl1.ContextMenuBuilder += new ZedGraph.ZedGraphControl.ContextMenuBuilderEventHandler(this.zedGraphControl1_ContextMenuBuilder);
            // 
            // DiagramControl
            // 
			resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.zedGraphControl1);
            this.Name = "DiagramControl";
            this.Load += new System.EventHandler(this.DiagramControl_Load);
            this.ResumeLayout(false);

        }
        #endregion      

        /// <summary>
        /// The chart that all drawing goes to. Its ContextMenuBuilder event adds the period and
        /// series items built in zedGraphControl1_ContextMenuBuilder.
        /// </summary>
        private ZedGraph.ZedGraphControl zedGraphControl1;
    }
}
