/*
 * Builds a collapsible Eto properties panel for a profile tool, holding miter start and end
 * angles, a maximum length, an axis length and two select buttons. The constructor only assigns
 * Content from the static GetLayout, which creates every control and lays them out. The brick's
 * angle and axis-length properties are bound two-way to their numeric inputs. A header row holds
 * the expander and a tool-name text box. Nine label/input rows below it are filled or cleared when
 * the expander's Value changes.
 */
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using ApeCommon.Elements.Features;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.UI;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Point = Eto.Drawing.Point;

namespace Soltavex.Ape.UI
{
    public class EtoProfileToolPropertiesBrick : EtoBrickBase<Plane>
    {
        #region Fields

        private double tempAxisLength;
        private Plane tempMiterStart;
        private double tempMiterStartAngleX;
        private double tempMiterStartAngleY;
        private Plane tempMiterEnd;
        private double tempMiterEndAngleX;
        private double tempMiterEndAngleY;

        #endregion

        #region Properties

        /// <summary>
        /// Unlike the hole bricks, these setters raise PropertyChanged on every assignment, even
        /// when the new value equals the old one.
        /// </summary>
        public double AxisLength
        {
            get => tempAxisLength;
            set
            {
                tempAxisLength = value;
                OnPropertyChanged(nameof(AxisLength));
            }
        }

        public Plane MiterStart
        {
            get => tempMiterStart;
            set
            {
                tempMiterStart = value;
                OnPropertyChanged(nameof(MiterStart));
            }
        }

        public double MiterStartAngleX
        {
            get => tempMiterStartAngleX;
            set
            {
                tempMiterStartAngleX = value;
                OnPropertyChanged(nameof(MiterStartAngleX));
            }
        }

        public double MiterStartAngleY
        {
            get => tempMiterStartAngleY;
            set
            {
                tempMiterStartAngleY = value;
                OnPropertyChanged(nameof(MiterStartAngleY));
            }
        }

        public Plane MiterEnd
        {
            get => tempMiterEnd;
            set
            {
                tempMiterEnd = value;
                OnPropertyChanged(nameof(MiterEnd));
            }
        }

        public double MiterEndAngleX
        {
            get => tempMiterEndAngleX;
            set
            {
                tempMiterEndAngleX = value;
                OnPropertyChanged(nameof(MiterEndAngleX));
            }
        }

        public double MiterEndAngleY
        {
            get => tempMiterEndAngleY;
            set
            {
                tempMiterEndAngleY = value;
                OnPropertyChanged(nameof(MiterEndAngleY));
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Content is built in the constructor, so the layout and its bindings exist as soon as the
        /// brick is created.
        /// </summary>
        public EtoProfileToolPropertiesBrick()
        {
            Content = GetLayout(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Static, so it works only through the brick passed in, which is the target of the two-way
        /// bindings below.
        /// </summary>
        private static Control GetLayout(EtoProfileToolPropertiesBrick brick)
        {
            GroupBox mainBrick = new GroupBox();
            mainBrick.BackgroundColor = EtoUIProperties.BrickBackgroundColor;

            // Two columns; row 0 holds the expander and the tool-name header, and rows 1 to 9
            // receive the nine label/input pairs.
            TableLayout brickLayout = new TableLayout(2, 11);
            brickLayout.Padding = new Padding(EtoUIProperties.MinPadding);


            // Header definition
            Control headerLabel = UIGeneralAssemblyMethods.GetLabelHeader(PromptMessages.features_Properties_Title);
            ApeEtoCustomTextBoxHeader toolNameHeader = new ApeEtoCustomTextBoxHeader("IPE 200");
            ApeEtoCustomExpander expander = new ApeEtoCustomExpander(headerLabel, false);

            ApeEtoCustomLabelExpanded miterStartLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_Properties_MiterStart);
            ApeEtoCustomButton miterStartButton = new ApeEtoCustomButton(PromptMessages.profileTool_Properties_MiterStart_Button);

            ApeEtoCustomLabelExpanded miterStartAngleXLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_Properties_MiterStart_AngleX);
            ApeEtoCustomNumericTBDouble miterStartAngleXInput = new ApeEtoCustomNumericTBDouble(0, false);

            ApeEtoCustomLabelExpanded miterStartAngleYLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_Properties_MiterStart_AngleY);
            ApeEtoCustomNumericTBDouble miterStartAngleYInput = new ApeEtoCustomNumericTBDouble(0, false);

            ApeEtoCustomLabelExpanded miterEndLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_Properties_MiterEnd);
            ApeEtoCustomButton miterEndButton = new ApeEtoCustomButton(PromptMessages.profileTool_Properties_MiterEnd_Button);

            ApeEtoCustomLabelExpanded miterEndAngleXLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_Properties_MiterEnd_AngleX);
            ApeEtoCustomNumericTBDouble miterEndAngleXInput = new ApeEtoCustomNumericTBDouble(0, false);

            ApeEtoCustomLabelExpanded miterEndAngleYLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_Properties_MiterEnd_AngleY);
            ApeEtoCustomNumericTBDouble miterEndAngleYInput = new ApeEtoCustomNumericTBDouble(0, false);

            ApeEtoCustomLabelExpanded maxLengthLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_Properties_MaxLength);
            // The max-length and axis-length boxes start at 2400 and 2320, while the four angle
            // boxes start at 0.
            ApeEtoCustomNumericTBDouble maxLengthInput = new ApeEtoCustomNumericTBDouble(2400, false);

            ApeEtoCustomLabelExpanded axisLengthLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_Properties_AxisLength);
            ApeEtoCustomNumericTBDouble axisLengthInput = new ApeEtoCustomNumericTBDouble(2320, false);

            // The brick's angles and axis length start from their inputs and follow them both ways.
            brick.Bind(b => b.MiterStartAngleX, miterStartAngleXInput, c => c.Value, DualBindingMode.TwoWay);
            brick.Bind(b => b.MiterStartAngleY, miterStartAngleYInput, c => c.Value, DualBindingMode.TwoWay);
            brick.Bind(b => b.MiterEndAngleX, miterEndAngleXInput, c => c.Value, DualBindingMode.TwoWay);
            brick.Bind(b => b.MiterEndAngleY, miterEndAngleYInput, c => c.Value, DualBindingMode.TwoWay);
            brick.Bind(b => b.AxisLength, axisLengthInput, c => c.Value, DualBindingMode.TwoWay);

            ApeEtoCustomButton sectionSelectBeamButton = new ApeEtoCustomButton(PromptMessages.profileTool_Properties_SectionButton);
            ApeEtoCustomButton axisSelectBeamButton = new ApeEtoCustomButton(PromptMessages.profileTool_Properties_AxisButton);


            // Handlers attach to the first child of each custom button, so each button needs at
            // least one child or the indexing throws ArgumentOutOfRangeException. A mouse-down
            // writes a line to the Rhino command line.
            var btn = sectionSelectBeamButton.Children.ToList();
            btn[0].MouseDown += (object o, MouseEventArgs e) =>
            {
                Rhino.RhinoApp.WriteLine("test");
            };

            var btn2 = axisSelectBeamButton.Children.ToList();
            btn2[0].MouseDown += (object o, MouseEventArgs e) =>
            {
                Rhino.RhinoApp.WriteLine("working");
            };
            // Paired by index with expandedInputs, so entry i lands in row i + 1. The last pair
            // puts the section button in the label column and the axis button in the input column.
            List<Control> expandedLabels = new List<Control>
            {
                miterStartLabel,
                miterStartAngleXLabel,
                miterStartAngleYLabel,

                miterEndLabel,
                miterEndAngleXLabel,
                miterEndAngleYLabel,

                maxLengthLabel,
                axisLengthLabel,
                sectionSelectBeamButton,
            };

            List<Control> expandedInputs = new List<Control>
            {
                miterStartButton,
                miterStartAngleXInput,
                miterStartAngleYInput,

                miterEndButton,
                miterEndAngleXInput,
                miterEndAngleYInput,

                maxLengthInput,
                axisLengthInput,
                axisSelectBeamButton,
            };

            // Design the table layout
            brickLayout.Add(expander, new Point(0, 0));
            brickLayout.Add(toolNameHeader, new Point(1, 0));

            // Both columns and the header row scale. Collapsed rows have their scaling turned off
            // by CollapseLayout, so space goes to the rows that are shown.
            brickLayout.SetColumnScale(0, true);
            brickLayout.SetColumnScale(1, true);
            brickLayout.SetRowScale(0, true);

            //Initial Collapse
            CollapseLayout(brickLayout, expandedLabels.Count, 1);

            // Check if toggled
            expander.PropertyChanged += (object o, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == "Value")
                {
                    // Each toggle re-adds the same control instances into rows 1 to 9, or clears
                    // those rows, rather than building new controls.
                    if (expander.Value)
                    {
                        ExpandLayout(brickLayout, expandedLabels, expandedInputs, 1);
                    }
                    else
                    {
                        CollapseLayout(brickLayout, expandedLabels.Count, 1);
                    }
                }
            };

            // The table sits inside a GroupBox so the brick background color covers the whole
            // panel.
            mainBrick.Content = brickLayout;
            return mainBrick;
        }

        /// <summary>
        /// Clears rowCount rows starting at startIndex by placing null in both columns and stopping
        /// their scaling. With rowCount 9 and startIndex 1, as used here, the loop covers rows 1 to
        /// 9.
        /// </summary>
        private static void CollapseLayout(TableLayout layout, int rowCount, int startIndex)
        {
            for (int i = startIndex; i < rowCount + startIndex; i++)
            {
                layout.Add(null, new Point(0, i));
                layout.Add(null, new Point(1, i));
                layout.SetRowScale(i, false);
            }
        }

        /// <summary>
        /// Places labels[i] and inputs[i] side by side in row startIndex + i and lets that row
        /// scale, so inputs needs at least as many entries as labels. startIndex is a value
        /// parameter, so the increment does not affect the caller.
        /// </summary>
        private static void ExpandLayout(TableLayout layout, List<Control> labels, List<Control> inputs, int startIndex)
        {
            for (int i = 0; i < labels.Count; i++)
            {
                layout.Add(labels[i], new Point(0, startIndex));
                layout.Add(inputs[i], new Point(1, startIndex));
                layout.SetRowScale(startIndex, true);
                startIndex++;
            }
        }

        #endregion
    }

}
