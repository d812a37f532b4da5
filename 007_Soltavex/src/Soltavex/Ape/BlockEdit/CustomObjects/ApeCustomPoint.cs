using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.Geometry;
using Rhino.Display;
using ApeCommon.Adapters;
using Soltavex.Ape.DynamicEdit;
using System;

namespace Soltavex.Ape.BlockEdit.CustomObjects
{
    /// <summary>
    /// Document point object bound to a PointPickerBinder. Changes made in Rhino are pushed back to
    /// that binder.
    /// </summary>
    public class ApeCustomPoint : CustomPointObject, ICustomApeObject
    {
        #region properties
        /// <summary>
        /// Reference to the control that created this ApeCustomPoint
        /// </summary>
        public PointPickerBinder ctrlBinder { get; set; }
        /// <summary>
        /// Rhino Point3d representation
        /// </summary>
        public Point3d geomPoint { get; set; }
        /// <summary>
        /// Property used to avoid infinite updating loop (if the grasshopper
        /// sends the value back to Rhino the geometry will be updated and then
        /// grasshopper will receive the value back and consider it new, therefore
        /// sending it back to Rhino and so on.
        /// </summary>
        public bool needsUpdate { get; set; }
        #endregion

        #region constructors
        public ApeCustomPoint() : base() { }
        /// <summary>
        /// The point is stored twice: as the object's Point geometry and in geomPoint, which
        /// drawing and binder updates read.
        /// </summary>
        public ApeCustomPoint(Point3d point, PointPickerBinder binder) : base(new Point(point))
        {
            geomPoint = point;
            ctrlBinder = binder;
            // Grips are switched on so the point can be dragged right away.
            GripsOn = true;
            // Starts false. It becomes true only after this object has pushed its own value to the
            // binder.
            needsUpdate = false;
        }
        #endregion

        #region methods
        /// <summary>
        /// Updates the control binder geometry as coulcd be transformed or replaced.
        /// </summary>
        private void UpdateBinder()
        {
            // The binder's whole value is replaced with a one-item list. Any earlier points in it
            // are dropped.
            ctrlBinder.Value = new List<Point3d>() { geomPoint };
            // Marks the coming binder value as one this object sent, so it is not applied back
            // again.
            needsUpdate = true;
        }
        #endregion

        #region overrides
        /// <summary>
        /// When transform occurs; Update Point and Binder
        /// </summary>
        /// <param name="transform">Transform object</param>
        protected override void OnTransform(Transform transform)
        {
            base.OnTransform(transform);

            // Point3d is a struct, so the getter returns a copy. The copy is transformed and
            // assigned back; transforming the getter result directly would be lost.
            Point3d temPoint = geomPoint;
            temPoint.Transform(transform);
            geomPoint = temPoint;
            // update the values of the associated binder component
            UpdateBinder();
        }

        /// <summary>
        /// When duplicate: Replace references for Customized Point3d
        /// </summary>
        /// <param name="source">Source of RhinoObject</param>
        protected override void OnDuplicate(RhinoObject source)
        {
            // Non-Ape sources leave the fields unchanged. The duplicate shares the source's
            // binder.
            if (source is ApeCustomPoint sourcePoint)
            {
                ctrlBinder = sourcePoint.ctrlBinder;
                geomPoint = sourcePoint.geomPoint;
            }
            base.OnDuplicate(source);
        }

        /// <summary>
        /// Display for ApeCustomPoint; if it's in Wireframe mode
        /// </summary>
        /// <param name="e">Draw Event Arguments</param>
        protected override void OnDraw(DrawEventArgs e)
        {
            base.OnDraw(e);
            // Drawn only in the wire pass, so the highlight is not repeated in other passes.
            if(e.Display.DrawingWires)
            {
                e.Display.DrawPoint(geomPoint, 
                    ApeDynamicEditDisplayPipeline.dynedProperties.pointStyle,
                    ApeDynamicEditDisplayPipeline.dynedProperties.pointGripSize,
                    ApeDynamicEditDisplayPipeline.dynedProperties.hightlightColor);
            }
        }
        #endregion





        /// <summary>
        /// Only a PointPickerBinder is accepted. Other types throw and leave the current binder
        /// unchanged.
        /// </summary>
        public void ReplaceBinder(IControlBinder binder)
        {
            if (binder is PointPickerBinder pointBinder)
            {
                ctrlBinder = pointBinder;
            }
            else
            {
                throw new ArgumentException("Wrong binder type for CustomPoint");
            }
            // A new binder has received nothing from this object yet, so the flag is cleared.
            needsUpdate = false;
        }


    }
}
