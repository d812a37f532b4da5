using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects.Custom;
using Rhino.FileIO;
using Rhino.Collections;
using Soltavex.RhinoUtils;
using Soltavex.CommonUtils;

namespace Soltavex.Acapulco
    {
    /// <summary>
    /// Class to represent a clipping box customUserData object
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.Guid("2209759E-F328-41B1-ABAF-65BB525BF121")]
    public class ClippingBoxObject : UserData
        {
        //variables and properties
        //group Integer
        public int GroupInt { get; private set; }

        //the bounding box brep
        public Brep BrepBounds { get; private set; }

        //if the clipping planes are visible
        public bool CPVisible { get; private set; }

        //if the clipping planes are active
        public bool Active { get; private set; }

        //the guid of the edges
        public Guid EdgesID { get; private set; }

        //clipping plane IDs
        public List<Guid> planesID { get; set; }

        //empty constructor
        public ClippingBoxObject()
            {

            }

        /// <summary>
        /// customUserData constructor
        /// </summary>
        public ClippingBoxObject(Brep brepBox, RhinoDoc doc, ObjectAttributes attributes)
            {
            //add the references to the boundingbox  
            this.BrepBounds = brepBox;

            //create the clipping planes
            CreateClippingPlanes(attributes, doc);
            }

        /// <summary>
        /// Creates the six clipping planes that represents the bounding box/brep using the doc variable in the customUserData
        /// </summary>
        private void CreateClippingPlanes(ObjectAttributes attributes, RhinoDoc doc)
            {
            //create clipping planes
            List<BrepFace> faces = this.BrepBounds.Faces.ToList();
            // One clipping plane is added per face, so planesID keeps face order and a six-face
            // box gives six IDs.
            this.planesID = new List<Guid>();

            foreach (BrepFace face in faces)
                {
                //get the plane associated with the face
                Surface surface = face;
                // If the face is not planar TryGetPlane fails and plane stays Unset, and that
                // Unset plane is still flipped and added below.
                Plane plane = Plane.Unset;
                surface.TryGetPlane(out plane);
                double w, h;
                // Width and height are the face's surface size and are used as the extents of the
                // clipping plane object.
                surface.GetSurfaceSize(out w, out h);

                //flip the plane ,to properly calculate the visible area of the clipping plane
                //if the plane is not flipped the the clipping boundaries will the reversed from the brep
                Plane flippedPlane = plane.Clone();
                // Flipping faces the clipping normal into the box, so the region kept is the
                // inside of the brep rather than the outside.
                flippedPlane.Flip();

                //add to doc
                var vp = new List<Guid> { doc.Views.ActiveView.ActiveViewportID };
                // The plane clips only the viewport that is active at creation time; Activate and
                // Deactivate later change that same active viewport.
                Guid id = doc.Objects.AddClippingPlane(flippedPlane, w, h, vp, attributes);
                this.planesID.Add(id);
                }

            //set as active and visible
            this.Active = true;
            // State flags are set after all planes are added, so a new box starts active and
            // visible.
            this.CPVisible = true;
            }


        /// <summary>
        /// Creates the wireframe representing the bounding box.
        /// The box is scaled down slightly around its centroid to create a clean wire frame appearance
        /// </summary>
        public void CreateBoxWireframe(ObjectAttributes attributes, RhinoDoc doc)
            {
            //get the display mode descriptions
            DisplayModeDescription[] modes = DisplayModeDescription.GetDisplayModes();
            // Stays null when there are several modes and none has the wireframe ID, and that null
            // is then passed on as the override.
            DisplayModeDescription refModeDisplayDesc = null;
            if (modes.Length == 1)
                {
                // With a single display mode that mode is used even if it is not wireframe.
                refModeDisplayDesc = modes[0];
                }
            else
                {
                for (int i = 0; i < modes.Length; i++)
                    {
                    if (modes[i].Id == DisplayModeDescription.WireframeId)
                        {
                        refModeDisplayDesc = modes[i];
                        break;
                        }
                    }
                }

            //make a copy of this.Bbox for the wireframe (so we don't screw up this.Bbox for later)
            ObjectAttributes att = attributes;
            // att is the same instance as attributes, not a copy, so the override, wire density
            // and colour changes are also seen by the caller's attributes.
            att.SetDisplayModeOverride(refModeDisplayDesc);
            // Zero wire density hides the isocurves so only the edges draw.
            att.WireDensity = 0;
            att.ObjectColor = System.Drawing.Color.FromArgb(105, 105, 105);

            Brep wireFramebox = this.BrepBounds.DuplicateBrep();
            // Scaling by 0.99 about the area centroid pulls the wire box 1% inward, so for a 100
            // unit box each face moves about 0.5 units toward the centre and no longer coincides
            // with the clipping planes.
            Transform transform = Transform.Scale(AreaMassProperties.Compute(wireFramebox).Centroid, 0.99);
            wireFramebox.Transform(transform);
            Guid wireId = doc.Objects.Add(wireFramebox, att);

            // Only the wireframe brep ID is stored; CreateBoxEdges returns its IDs to the caller
            // and never writes EdgesID.
            this.EdgesID = wireId;
            }

        /// <summary>
        /// Get the 12 edges of the boundingbox 
        /// </summary>
        /// <returns></returns>
        private List<Guid> CreateBoxEdges(ObjectAttributes attributes, RhinoDoc doc)
            {
            //clean up brep or box edges
            List<Curve> edges = Curves.GetEdgesFromBox(this.BrepBounds);

            // One document curve is added per edge returned, so a plain box gives 12 IDs in the
            // order GetEdgesFromBox yields them.
            List<Guid> edgesID = new List<Guid>();

            for (int i = 0; i < edges.Count; i++)
                {
                Guid edgeId = doc.Objects.Add(edges[i], attributes);
                edgesID.Add(edgeId);
                }

            return edgesID;
            }
        /// <summary>
        /// Description of the customUserData object 
        /// </summary>
        public override string Description => "Clipping Box";

        /// <summary>
        /// Duplicate each customUserData object into the properties of the new one, eg when copy/pasteing
        /// </summary>
        protected override void OnDuplicate(UserData source)
            {
            // If source is not a ClippingBoxObject every property keeps its default value.
            base.OnDuplicate(source);

            //cast as this type of customUserData
            ClippingBoxObject original = source as ClippingBoxObject;

            //if it is not null
            if (original != null)
                {
                //simply copy the plane location to the existing one
                planesID = original.planesID.GetRange(0, original.planesID.Count);

                //copy the brep
                BrepBounds = original.BrepBounds?.DuplicateBrep();

                //set active state
                Active = original.Active;

                //set planes visible state
                CPVisible = original.CPVisible;

                EdgesID = original.EdgesID;
                }
            }



        /// <summary>
        /// Transform the customUserData according to a transformation e.g.
        /// </summary>
        protected override void OnTransform(Transform transform)
            {
            // The base transform runs first, then the stored brep is moved in place so the box
            // follows its host object.
            base.OnTransform(transform);

            if (this.BrepBounds != null)
                {
                // The brep is transformed in place, and a duplicate made by OnDuplicate holds its
                // own copy of the brep.
                this.BrepBounds.Transform(transform);

                }
            }

        /// <summary>
        /// String description of customUserData
        /// </summary>
        /// <returns></returns>
        public override string ToString()
            {
            return string.Format("Clipping Box: {0}", this.Active);
            }

        public override bool ShouldWrite
            {
            get
                {
                return true;
                }
            }


        /// <summary>
        /// Read using the Archivabledictionary approach
        /// </summary>
        /// <param name="archive"></param>

        protected override bool Read(BinaryArchiveReader archive)
            {
            //DATA ON ACTIVE
            ArchivableDictionary dict = archive.ReadDictionary();

            //first get the values of the booleans 
            //visible values
            this.CPVisible = (bool)dict["Vis_CP"];

            //active value
            this.Active = (bool)dict["Active"];

            //edges Id
            string str;
            // The edge ID and the byte entries are optional on read, so their properties keep
            // their previous values when a key is missing.
            if (dict.TryGetString("EdgeBoxId", out str))
                {
                this.EdgesID = new Guid(str);
                }

            //brep object value
            byte[] brepArray;
            if (dict.TryGetBytes("Brep", out brepArray))
                {
                // The read has to mirror Write: same keys, same types and the same byte conversion
                // through General.
                this.BrepBounds = General.CreateFromBytes<Brep>(brepArray);
                }

            //planes guiuds
            byte[] clipPlanes;
            if (dict.TryGetBytes("Cplanes", out clipPlanes))
                {
                this.planesID = General.CreateFromBytes<List<Guid>>(clipPlanes);
                }

            // The dictionary carries all the data, so archive read errors are the only failure
            // signal here.
            return !archive.ReadErrorOccured;
            }

        /// <summary>
        /// Write using the Archivabledictionary approach
        /// </summary>
        /// <param name="archive"></param>
        protected override bool Write(BinaryArchiveWriter archive)
            {
            // The keys Vis_CP, Active, Brep, Cplanes and EdgeBoxId are the file format and have to
            // match Read exactly.
            ArchivableDictionary dict = new ArchivableDictionary();
            //first write the values of the booleans 
            dict.Set("Vis_CP", this.CPVisible);
            dict.Set("Active", this.Active);

            //then the bbox
            dict.Set("Brep", General.ConvertToBytes<Brep>(this.BrepBounds));

            //then the clipping planes
            dict.Set("Cplanes", General.ConvertToBytes<List<Guid>>(this.planesID));

            //EdgesID -> convert to string
            dict.Set("EdgeBoxId", this.EdgesID.ToString());

            //write the dictionary
            archive.WriteDictionary(dict);
            // A false return tells Rhino that writing this user data failed.
            return !archive.WriteErrorOccured;
            }

        /// <summary>
        /// Show clipping planes
        /// </summary>
        public void ShowClippingPlanes(RhinoDoc doc)
            {
            //if they are not visible
            if (this.CPVisible == false)
                {
                //show the clipping planes
                List<ClippingPlaneObject> clippingPlanes = GetClippingPlanes(this.planesID, doc);
                // GetClippingPlanes returns null when planesID is null, and leaves out any ID no
                // longer in the document.
                foreach (ClippingPlaneObject item in clippingPlanes)
                    {
                    // The second argument also shows objects that were hidden with the
                    // ignore-layer-mode setting.
                    doc.Objects.Show(item, true);
                    }

                //set property
                this.CPVisible = true;
                }
            }

        /// <summary>
        /// Hide clipping planes
        /// </summary>
        public void HideClippingPlanes(RhinoDoc doc)
            {
            //if they are visible
            if (this.CPVisible == true)
                {
                //hide the clipping planes
                List<ClippingPlaneObject> clippingPlanes = GetClippingPlanes(this.planesID, doc);
                // Same lookup as in Show, so a deleted plane is left out here in the same way.
                foreach (ClippingPlaneObject item in clippingPlanes)
                    {
                    doc.Objects.Hide(item, true);
                    }

                //set property
                this.CPVisible = false;
                }
            }

        /// <summary>
        /// Deactivate the clipping planes in the active viewport
        /// </summary>
        public void Deactivate(RhinoDoc doc)
            {
            //get connected clipping planes and store in the object
            List<ClippingPlaneObject> clippingPlanes = GetClippingPlanes(this.planesID, doc);
            // The visibility is saved first because the planes are made visible for the edit and
            // then hidden again afterwards.
            bool tempVisState = this.CPVisible;

            //if active
            if (this.Active == true)
                {
                //if not visible
                if (this.CPVisible == false)
                    {
                    //show the clipping planes
                    ShowClippingPlanes(doc);
                    }

                //deactivate the clipping planes
                foreach (ClippingPlaneObject item in clippingPlanes)
                    {
                    // Only the active viewport is removed, so clipping in other viewports added
                    // through Activate stays in place.
                    item.ClippingPlaneGeometry.RemoveClipViewportId(doc.Views.ActiveView.ActiveViewportID);

                    //commit the changes
                    item.CommitChanges();
                    }

                //change to false
                this.Active = false;

                //set the visibility back to it's original state
                if (tempVisState == false)
                    {
                    // Active is already false here, so hiding again only affects visibility and
                    // brings back the state it had before the call.
                    HideClippingPlanes(doc);
                    }

                // The redraw runs only when state actually changed; calling on an inactive box
                // does nothing.
                doc.Views.Redraw();
                }
            }

        /// <summary>
        /// Activate the clipping planes in the active viewport
        /// </summary>
        public void Activate(RhinoDoc doc)
            {
            //get connected clipping planes and store in the object
            List<ClippingPlaneObject> clippingPlanes = GetClippingPlanes(this.planesID, doc);
            // The visibility is saved so that the temporary show below can be undone after the
            // viewport is added.
            bool tempVisState = this.CPVisible;

            //if not already active
            if (this.Active == false)
                {
                //if not visible
                if (this.CPVisible == false)
                    {
                    //show the clipping planes
                    ShowClippingPlanes(doc);
                    }

                //active the clipping planes
                foreach (ClippingPlaneObject item in clippingPlanes)
                    {
                    // The active viewport ID is added to each plane's clip list, and CommitChanges
                    // writes the change back to the document object.
                    item.ClippingPlaneGeometry.AddClipViewportId(doc.Views.ActiveView.ActiveViewportID);

                    //commit the changes
                    item.CommitChanges();
                    }

                //change to true
                this.Active = true;

                //set the visibility back to it's original state
                if (tempVisState == false)
                    {
                    // The planes are hidden again only if they were hidden before the call.
                    HideClippingPlanes(doc);
                    }

                // Calling on a box that is already active skips all of this, including the redraw.
                doc.Views.Redraw();
                }
            }


        #region Not Completed
        public void ShowEdges()
            {
            }

        public void HideEdges()
            {
            }

        #endregion

        #region Helpers
        /// <summary>
        /// Get a list of cuttingPlaneObject references from their GUIDS at a certain time point e.g.
        /// </summary>
        public List<ClippingPlaneObject> GetClippingPlanes(List<Guid> clippingPlanes, RhinoDoc doc)
            {
            // IDs are resolved at call time, and planes deleted since creation are skipped.
            List<ClippingPlaneObject> cplaneObjects = new List<ClippingPlaneObject>();

            if (clippingPlanes == null)
                {
                // A null list gives null rather than an empty list, and the foreach in the callers
                // would throw on it.
                return null;
                }

            foreach (Guid planeId in clippingPlanes)
                {
                var cPobj = doc.Objects.FindId(planeId) as ClippingPlaneObject;
                if (cPobj != null)
                    {
                    cplaneObjects.Add(cPobj);
                    }
                }

            return cplaneObjects;

            }

        internal void Delete(RhinoDoc doc)
            {
            foreach (Guid cplaneId in planesID)
                {
                RhinoObject obj = doc.Objects.FindId(cplaneId);
                // Each plane is deleted with quiet set to true; the wireframe stored in EdgesID is
                // not deleted here.
                doc.Objects.Delete(obj, false, true);
                }
            }

        /// <summary>
        /// Set the group number
        /// </summary>
        /// <param name="groupNumber"></param>
        public void SetGroupNumber(int groupNumber)
            {
            this.GroupInt = groupNumber;
            }
        #endregion

        }
}
