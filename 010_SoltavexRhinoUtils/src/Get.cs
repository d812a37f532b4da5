using System.Collections.Generic;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino;
using Rhino.Geometry;
using System;
using System.Linq;

namespace Soltavex.RhinoUtils
{


    public class Get
    {
        #region CustomGetObjectsClass
        /// <summary>
        /// GetObject that limits picks to the given ids; a null list accepts any object.
        /// </summary>
        class CustomGetObjects : GetObject
        {
            private List<Guid> objects;

            public CustomGetObjects()
            {
            }

            public CustomGetObjects(List<Guid> objects)
            {
                this.objects = objects;
            }

            /// <summary>
            /// Custom geometry filter: true when no list was given or the object's id is in it.
            /// </summary>
            public bool objInList(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
            {

                bool inList = true;
                if (objects != null)
                    if (!objects.Contains(rhObject.Id))
                        inList = false;

                return inList;
            }



        }
        #endregion

        /// <summary>
        /// Singular Get for objects in the current Doc
        /// </summary>
        /// <param name="doc">Which Doc you want to get the objects from</param>
        /// <param name="message">Displayed message</param>
        /// <param name="filter">Which filter you want to apply for the objects wanted</param>
        /// <param name="group">If the output rhino objects should be grouped</param>
        /// <param name="preselect">Retains the current selection</param>

        public static ObjRef GetObject(RhinoDoc doc, string message = "get object", Rhino.DocObjects.ObjectType filter = ObjectType.AnyObject, bool group = true, bool preselect = false, bool select = false, List<Guid> objects = null)
        {
            // Without preselect the selection is cleared so older picks are not taken silently.
            if (!preselect)
            {
                doc.Objects.UnselectAll();
                doc.Views.Redraw();
            }
            var go = new CustomGetObjects(objects);
            go.SetCustomGeometryFilter(go.objInList);
            go.SetCommandPrompt(message);

            // A filter of zero keeps every type.
            if (filter > 0)
                go.GeometryFilter = filter;

            go.SubObjectSelect = false;
            go.AcceptNothing(true);

            if (go.Get() != Rhino.Input.GetResult.Object)
            {

                return null;
            }

            // After picking, the selection is either cleared or the picked object is left
            // selected.
            if (!select)
            {
                doc.Objects.UnselectAll();
                doc.Views.Redraw();
            }
            else
            {
                if (go.Object(0).Object() != null)
                {
                    go.Object(0).Object().Select(select);
                }
            }



            return go.Object(0);
        }

        /// <summary>
        /// Multiple Get for objects in the current Doc
        /// </summary>
        /// <param name="doc">Which Doc you want to get the objects from</param>
        /// <param name="message">Displayed message</param>
        /// <param name="filter">Which filter you want to apply for the objects wanted</param>
        /// <param name="group">If the output rhino objects should be grouped</param>
        /// <param name="preselect">Retains the current selection</param>
        /// <param name="maximumCount">How many objects you want, 0 to get all objects selected</param>

        public static List<ObjRef> GetObjects(RhinoDoc doc, string message = "get objects", Rhino.DocObjects.ObjectType filter = ObjectType.AnyObject, bool group = true, bool preselect = false, bool select = false, List<Guid> objects = null, int minimumCount = 1, int maximumCount = 0)
        {
            if (!preselect)
            {
                doc.Objects.UnselectAll();
                doc.Views.Redraw();
            }

            var go = new CustomGetObjects(objects);

            go.SetCustomGeometryFilter(go.objInList);


            go.SetCommandPrompt(message);

            if (filter > 0)
                go.GeometryFilter = filter;

            go.SubObjectSelect = false;
            go.AcceptNothing(true);
            // With group selection on, picking a grouped member picks the whole group.
            go.GroupSelect = group;

            if (go.GetMultiple(minimumCount, maximumCount) != Rhino.Input.GetResult.Object)
                return null;

            if (!select)
            {
                doc.Objects.UnselectAll();
                doc.Views.Redraw();
            }
            else
            {
                for (int i = 0; i < go.ObjectCount; i++)
                {
                    if (go.Object(i).Object() != null)
                    {
                        go.Object(i).Object().Select(select);
                    }
                }
            }



            return new List<ObjRef>(go.Objects());
        }

        // Get only selected items at start
        /// <summary>
        /// ONLY gets PRE-SELECTED Objects
        /// </summary>

        public static List<RhinoObject> SelectedObjects(RhinoDoc doc, bool includeLights = false, bool includeGrips = false)
        {
            List<RhinoObject> preObjects = new List<RhinoObject>();
            foreach (RhinoObject rhObject in RhinoDoc.ActiveDoc.Objects.GetSelectedObjects(includeLights, includeGrips))
            {
                preObjects.Add(rhObject);
            }
            return preObjects;
        }
    }
}
