/*
 * Bridge between a drill set's editing brick and its ControlBinder. It picks the brick that
 * matches the drill set's hole type, binds the brick's fields to its own change-notifying
 * properties, and turns each change into a write on the binder followed by a call to
 * ApeDefinitionTable.Modify. Data flows from the brick to a property setter, then through
 * PropertyChanged to the handler, and from there into the DrillSetBinder and the definition table.
 * The constructor sets Adapter and BinderIndex, reads ControlBinder, makes the bindings, and only
 * then attaches the handler.
 */
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using ApeCommon.Elements.Features;
using ApeCommon.Elements.Features.DrillRow;
using Eto.Drawing;
using Eto.Forms;


using Soltavex.Ape;
using Soltavex.Ape.UI;

      

namespace TestProfile.UI.Bridges
{
    internal class BridgeFeaturesDrillSet : BridgeBase<ApeCommon.Elements.Features.ClearanceHole>
    {

        /// <summary>
        /// All six properties share one pattern: a backing field that starts at false or 0.0, and a
        /// setter that raises PropertyChanged only when the new value differs, so a bound control
        /// writing back the same value does not cause another binder write and Modify call.
        /// </summary>
        private bool tempThroughAll;
        public bool ThroughAll
        {
            get => tempThroughAll;
            set
            {
                if (tempThroughAll != value)
                {
                    tempThroughAll = value;
                    OnPropertyChanged(nameof(ThroughAll));
                }
            }
        }

        private double tempDepth;
        public double Depth
        {
            get => tempDepth;
            set
            {
                // Example: with tempDepth at 0.0, setting 5.0 stores it and raises Depth, and
                // setting 5.0 again raises nothing; a NaN compares unequal to itself, so assigning
                // NaN raises the event every time.
                if (tempDepth != value)
                {
                    tempDepth = value;
                    OnPropertyChanged(nameof(Depth));
                }
            }
        }

        private double tempDiameter;
        public double Diameter
        {
            get => tempDiameter;
            set
            {
                if (tempDiameter != value)
                {
                    tempDiameter = value;
                    OnPropertyChanged(nameof(Diameter));
                }
            }
        }


        /// <summary>
        /// Bound and forwarded for countersunk and stepped holes only, never for clearance holes.
        /// </summary>
        private double tempHeadDiameter;
        public double HeadDiameter
        {
            get => tempHeadDiameter;
            set
            {
                if (tempHeadDiameter != value)
                {
                    tempHeadDiameter = value;
                    OnPropertyChanged(nameof(HeadDiameter));
                }
            }
        }

        /// <summary>
        /// Bound and forwarded only when the hole is a CountersunkHole.
        /// </summary>
        private double tempSinkAngle;
        public double SinkAngle
        {
            get => tempSinkAngle;
            set
            {
                if (tempSinkAngle != value)
                {
                    tempSinkAngle = value;
                    OnPropertyChanged(nameof(SinkAngle));
                }
            }
        }

        /// <summary>
        /// Bound and forwarded only when the hole is a SteppedHole.
        /// </summary>
        private double tempBoreDepth;
        public double BoreDepth
        {
            get => tempBoreDepth;
            set
            {
                if (tempBoreDepth != value)
                {
                    tempBoreDepth = value;
                    OnPropertyChanged(nameof(BoreDepth));
                }
            }
        }


        public BridgeFeaturesDrillSet(IUIAdapter elemadapter, int binderIndex)
        {
            //Instantiate Variables:
            Adapter = elemadapter;
            // Adapter and BinderIndex are set before ControlBinder is read below.
            BinderIndex = binderIndex;


            // Takes the binder's expanded state at construction; the handler writes IsExpanded
            // back to the binder after each change.
            IsExpanded = ControlBinder.Expanded;

            try
            {
                // The as-cast yields null when ControlBinder is not a DrillSetBinder; the cast
                // below then passes the null through, reading Value throws, and the empty catch
                // swallows it, so no brick is attached.
                DrillSetBinder b = ControlBinder as DrillSetBinder;

                // The three checks are separate ifs rather than else-if, so a hole matching more
                // than one test ends with the last matching brick and bindings, and a hole
                // matching none leaves EtoControl unassigned.
                if (((ControlBinder<DrillSet>)b).Value.Hole is ClearanceHole)
                {
                    // Built from the binder itself, while the single-hole bridges pass the adapter
                    // and the index.
                    EtoFeatBrickClearanceHole f = new EtoFeatBrickClearanceHole(b);
                    EtoControl = f;

                    // Each Bind links the brick property of the same name to this bridge's
                    // property, so with Eto's default two-way mode an edit in the brick reaches
                    // the setter above; clearance holes get three such bindings.
                    EtoControl.Bind<bool>(nameof(ThroughAll), this, nameof(ThroughAll));
                    EtoControl.Bind<double>(nameof(Depth), this, nameof(Depth));
                    EtoControl.Bind<double>(nameof(Diameter), this, nameof(Diameter));

                }

                if (((ControlBinder<DrillSet>)b).Value.Hole is CountersunkHole)
                {
                    // Countersunk holes add HeadDiameter and SinkAngle, for five bindings in all.
                    EtoFeatBrickCounterSunkHole f = new EtoFeatBrickCounterSunkHole(b);
                    EtoControl = f;

                    EtoControl.Bind<bool>(nameof(ThroughAll), this, nameof(ThroughAll));
                    EtoControl.Bind<double>(nameof(Depth), this, nameof(Depth));
                    EtoControl.Bind<double>(nameof(Diameter), this, nameof(Diameter));
                    EtoControl.Bind<double>(nameof(HeadDiameter), this, nameof(HeadDiameter));
                    EtoControl.Bind<double>(nameof(SinkAngle), this, nameof(SinkAngle));

                }


                if (((ControlBinder<DrillSet>)b).Value.Hole is SteppedHole)
                {
                    // Stepped holes also get five bindings, with BoreDepth in place of SinkAngle.
                    EtoFeatBrickSteppedHole f = new EtoFeatBrickSteppedHole(b);
                    EtoControl = f;

                    EtoControl.Bind<bool>(nameof(ThroughAll), this, nameof(ThroughAll));
                    EtoControl.Bind<double>(nameof(Depth), this, nameof(Depth));
                    EtoControl.Bind<double>(nameof(Diameter), this, nameof(Diameter));
                    EtoControl.Bind<double>(nameof(HeadDiameter), this, nameof(HeadDiameter));
                    EtoControl.Bind<double>(nameof(BoreDepth), this, nameof(BoreDepth));

                }
            }
            catch
            {
            }

            // Attached after the bindings are made, so property changes raised while setting them
            // up reach no handler from this constructor.
            PropertyChanged += (o, e) =>
            {
                // The binder is read again on every event; if it is not a DrillSetBinder, b is
                // null and the first member access throws, and nothing in this handler catches
                // that.
                DrillSetBinder b = ControlBinder as DrillSetBinder;
                // A hard cast, so an Adapter that does not implement IRhinoUIAdapter throws
                // InvalidCastException on every change.
                IRhinoUIAdapter radapter = (IRhinoUIAdapter)Adapter;

                ((ControlBinder<DrillSet>)b).Expanded = IsBrickExpanded;

                // The line above sets the binder's Expanded from IsBrickExpanded on every event,
                // whatever the property name. The hole type is checked again here on each event
                // rather than kept from construction.
                if (((ControlBinder<DrillSet>)b).Value.Hole is ClearanceHole)
                {
                    // For clearance holes only ThroughAll, Depth and Diameter are forwarded; any
                    // other name matches no case, so nothing is written and Modify is not called.
                    switch (e.PropertyName)
                    {
                        case nameof(ThroughAll):
                            {
                                b.ThroughAll = ThroughAll;
                                // Each case copies the one changed value into the binder and then
                                // calls Modify with the adapter, the adapter's UpdateAllInstances
                                // and true, so one edit gives one Modify call.
                                ApeDefinitionTable.Modify(Adapter, radapter.UpdateAllInstances, true);
                            }
                            break;
                        case nameof(Depth):
                            {
                                b.Depth = Depth;
                                ApeDefinitionTable.Modify(Adapter, radapter.UpdateAllInstances, true);
                            }
                            break;

                        case nameof(Diameter):
                            {
                                b.Diameter = Diameter;
                                ApeDefinitionTable.Modify(Adapter, radapter.UpdateAllInstances, true);
                            }
                            break;
                    }
                }

                if (((ControlBinder<DrillSet>)b).Value.Hole is CountersunkHole)
                {
                    // Countersunk holes forward five names: the three clearance ones plus
                    // HeadDiameter and SinkAngle.
                    switch (e.PropertyName)
                    {
                        case nameof(ThroughAll):
                            {
                                b.ThroughAll = ThroughAll;
                                ApeDefinitionTable.Modify(Adapter, radapter.UpdateAllInstances, true);
                            }
                            break;
                        case nameof(Depth):
                            {
                                // Example: the brick changes Depth from 0 to 5, the setter raises
                                // Depth, and this case sets b.Depth to 5 and calls Modify once.
                                b.Depth = Depth;
                                ApeDefinitionTable.Modify(Adapter, radapter.UpdateAllInstances, true);
                            }
                            break;

                        case nameof(Diameter):
                            {
                                b.Diameter = Diameter;
                                ApeDefinitionTable.Modify(Adapter, radapter.UpdateAllInstances, true);
                            }
                            break;
                        case nameof(HeadDiameter):
                            {
                                b.HeadDiameter = HeadDiameter;
                                ApeDefinitionTable.Modify(Adapter, radapter.UpdateAllInstances, true);
                            }
                            break;
                        case nameof(SinkAngle):
                            {
                                b.SinkAngle = SinkAngle;
                                ApeDefinitionTable.Modify(Adapter, radapter.UpdateAllInstances, true);
                            }
                            break;
                    }
                }

                if (((ControlBinder<DrillSet>)b).Value.Hole is SteppedHole)
                {
                    // Stepped holes forward BoreDepth in place of SinkAngle, so a SinkAngle change
                    // on a stepped hole is not forwarded.
                    switch (e.PropertyName)
                    {
                        case nameof(ThroughAll):
                            {
                                b.ThroughAll = ThroughAll;
                                ApeDefinitionTable.Modify(Adapter, radapter.UpdateAllInstances, true);
                            }
                            break;
                        case nameof(Depth):
                            {
                                b.Depth = Depth;
                                ApeDefinitionTable.Modify(Adapter, radapter.UpdateAllInstances, true);
                            }
                            break;

                        case nameof(Diameter):
                            {
                                b.Diameter = Diameter;
                                ApeDefinitionTable.Modify(Adapter, radapter.UpdateAllInstances, true);
                            }
                            break;
                        case nameof(HeadDiameter):
                            {
                                b.HeadDiameter = HeadDiameter;
                                ApeDefinitionTable.Modify(Adapter, radapter.UpdateAllInstances, true);
                            }
                            break;
                        case nameof(BoreDepth):
                            {
                                b.BoreDepth = BoreDepth;
                                ApeDefinitionTable.Modify(Adapter, radapter.UpdateAllInstances, true);
                            }
                            break;
                    }
                }

                // Writes IsExpanded back through ControlBinder after every event, including events
                // that no case handled.
                ControlBinder.Expanded = IsExpanded;
            };
        }
    }
}
