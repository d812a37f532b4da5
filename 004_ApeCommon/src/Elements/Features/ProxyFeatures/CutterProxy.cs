/*
 * Presents a Cutter as an ElementBase so it can be drawn as block geometry, copied and edited like
 * other elements. Validity, transforms, collection membership and control binders are all
 * forwarded to the wrapped cutter. The proxy itself keeps only the cutter and its feature parent.
 * Its block geometry is the cutter's brep, coloured red on the standard layer.
 */
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ApeCommon.Adapters;
using ApeCommon.Permission;
using System.Runtime.Serialization;
using Soltavex.Ape.CommonUtils;

namespace ApeCommon.Elements.Features.ProxyFeatures
{
    [Serializable]
    public class CutterProxy : ElementBase, IApeFeature, ISerializable
    {
        private Cutter Cutter { get; set; }

        public ElementBase FeatureParent { get; set; }

        /// <summary>
        /// Validity is read from the wrapped cutter, and assignments are ignored.
        /// </summary>
        public bool IsValid 
        { 
            get => Cutter.IsValid; 
            set { }
        }
        /// <summary>
        /// Always reported as loaded, while the setter still passes the value to the base.
        /// </summary>
        public override bool Loaded 
        { 
            get => true;
            protected set => base.Loaded = value;
        }

        public CutterProxy(Cutter cutter)
        {
            Cutter = cutter;
            // The parent reference is taken once here, so later changes to the cutter's parent are
            // not followed.
            FeatureParent = cutter.FeatureParent;
            ShouldWrite = false;
        }

        protected CutterProxy(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                SerializationEntry current = enumerator.Current;
                switch (current.Name)
                {
                    case nameof(Cutter): 
                        Cutter = General.GetValue<Cutter>(info, current.Name); break;
                    case nameof(FeatureParent): 
                        FeatureParent = General.GetValue<ElementBase>(info, current.Name); break;
                }
            }
            // Links the restored cutter back to the restored parent, since the two are stored
            // under separate keys.
            Cutter.FeatureParent = FeatureParent;
        }

        /// <summary>
        /// The geometry and attribute lists are filled in parallel, with one attribute per brep;
        /// without a brep both come back empty.
        /// </summary>
        public override void GetGeometryForBlock(RhinoDoc doc, out List<GeometryBase> geometryBases, 
            out List<ObjectAttributes> attributes)
        {
            geometryBases = new List<GeometryBase>();
            attributes = new List<ObjectAttributes>();

            if (Cutter?.CutterBrep != null)
            {
                geometryBases.Add(Cutter?.CutterBrep);

                Layer myLayer = GetStandardLayer(doc);

                attributes.Add(new ObjectAttributes()
                {
                    LayerIndex = myLayer.Index,
                    ColorSource = ObjectColorSource.ColorFromObject,
                    ObjectColor = System.Drawing.Color.Red
                });
            }
        }

        /// <summary>
        /// Always returns exactly one entry, which is null when there is no cutter or no brep.
        /// </summary>
        public override List<GeometryBase> GetCurrentGeometry()
        {
            return new List<GeometryBase> { Cutter?.CutterBrep };
        }

        public override List<GeometryBase> GetRawGeometry()
        {
            return GetCurrentGeometry();
        }

        public void Transform(Transform xForm)
        {
            Cutter.Transform(xForm);
        }

        public void AddToCollection(FeatureCollection collection)
        {
            // Adds the wrapped cutter, not the proxy, to the collection.
            Cutter.AddToCollection(collection);
        }

        public void CheckValidity()
        {
        }

        public bool RemoveFromCollection(FeatureCollection collection)
        {
            return Cutter.RemoveFromCollection(collection);
        }

        public IControlBinder GetControlBinder(IUIAdapter adapter, int displayOrder)
        {
            return Cutter.GetControlBinder(adapter, displayOrder);
        }

        public override ElementBase Copy()
        {
            // The base copy is followed by a copy of the cutter so the new proxy does not share
            // it. Null is returned when the base copy is not a CutterProxy.
            CutterProxy newForm = base.Copy() as CutterProxy;
            if (newForm != null)
            {
                newForm.Cutter = this.Cutter.Copy() as Cutter;
                return newForm;
            }
            return null;
        }

        public override IEditPermissions GetEditPermissions()
        {
            return new FeatureEditPermissions();
        }

        public override string GetBlockNameRoot()
        {
            // Builds the name from the cutter's runtime type, for example "*CountersunkHole" for a
            // CountersunkHole.
            return "*" + Cutter.GetType().Name;
        }

        public override bool HasGlobalInputs()
        {
            return false;
        }

        public override IUIAdapter CreateAdapter(RhinoDoc doc, Guid blockID)
        {
            // The as cast yields null when the id does not resolve to an instance object, and that
            // null is passed on to the adapter.
            InstanceObject instanceObject = doc.Objects.Find(blockID) as InstanceObject;

            return new CutterAdapter(this, instanceObject);
        }

        protected override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(Cutter), Cutter);
            info.AddValue(nameof(FeatureParent), FeatureParent);
        }
    }


}
