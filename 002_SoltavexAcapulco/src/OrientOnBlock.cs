/*
 * Copies objects from the space of one block instance into the spaces of other instances: each
 * object is mapped by the inverse of the base instance's transform and then by each target
 * instance's transform. Targets are either picked by the user or, through the SelectionType
 * toggle, taken from every other reference to the base instance's definition. Block instances
 * among the objects are added as new instances with a combined placement, while other geometry is
 * duplicated and transformed; the originals stay where they are.
 */
using Soltavex.RhinoUtils;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Soltavex.Acapulco
{
    [System.Runtime.InteropServices.Guid("8F5F51D0-9E31-44EB-B526-CB209B71D5B5")]
    public class OrientOnBlock : Command
    {
        static OrientOnBlock _instance;
        public OrientOnBlock()
        {
            _instance = this;
        }

        public static ShortenCurves Instance { get; private set; }

        public override string EnglishName
        {
            get { return "acOrientOnBlock"; }
        }

        
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            ObjRef baseBlock = Get.GetObject(doc, "Select block instance to orient from", ObjectType.InstanceReference, true);
            if (baseBlock == null)
            {
                RhinoApp.WriteLine("No base block selected... Aborting command");
                return Result.Success;
            }
            InstanceObject baseBlockInstance = baseBlock.Object() as InstanceObject;

            var objs = Get.GetObjects(doc, "Select objects to orient");
            if (objs == null)
            {
                RhinoApp.WriteLine("No objects selected... Aborting command");
                return Result.Success;
            }

            // If the base block was picked again as an object to orient, its first occurrence is
            // dropped so it is not copied onto the targets.
            for (int i = 0; i < objs.Count; i++)
            {
                if (objs[i].ObjectId == baseBlockInstance.Id)
                {
                    objs.RemoveAt(i);
                    break;
                }
            }


            GetObject getTargets = new GetObject();
            getTargets.SetCommandPrompt("Select target block to orient objects");
            getTargets.SubObjectSelect = false;
            getTargets.AcceptNothing(true);
            getTargets.EnablePreSelect(true, true);
            getTargets.GeometryFilter = Rhino.DocObjects.ObjectType.InstanceReference;
            Rhino.UI.LocalizeStringPair targetOptionAll = new Rhino.UI.LocalizeStringPair("AllBlocksOfBaseType", "AllBlocksOfBaseType");
            Rhino.UI.LocalizeStringPair targetOptionSeletcion = new Rhino.UI.LocalizeStringPair("CustomSelection", "CustomSelection");
            // Off shows CustomSelection and On shows AllBlocksOfBaseType.
            OptionToggle targetOpt = new OptionToggle(false, targetOptionSeletcion, targetOptionAll);
            getTargets.AddOptionToggle("SelectionType", ref targetOpt);
           
            List<InstanceObject> targetInstances = new List<InstanceObject>();
            for (; ; )
            {
                // Zero or more targets are allowed, so Enter with nothing picked is accepted and
                // the all-blocks choice can be confirmed without a selection.
                GetResult res = getTargets.GetMultiple(0, 0);
                if (getTargets.CommandResult() != Result.Success)
                    return getTargets.CommandResult();
                if (res == GetResult.Object || res == GetResult.Nothing)
                {
                    var objRefs = getTargets.Objects();
                    // With AllBlocksOfBaseType on, any picked targets are ignored and every
                    // reference of the base definition except the base instance itself is used.
                    if (targetOpt.CurrentValue)
                    {
                        foreach (var target in baseBlockInstance.InstanceDefinition.GetReferences(0))
                        {
                            if (target.Id != baseBlockInstance.Id)
                            {
                                targetInstances.Add(target);
                            }
                        }
                        break;
                    }
                    // A custom selection with nothing picked leaves the target list empty, so
                    // nothing is created later.
                    if (res == GetResult.Nothing)
                    {
                        break;
                    }
                    foreach (var item in objRefs)
                    {
                        InstanceObject target = item.Object() as InstanceObject;
                        // The base instance is excluded because mapping it onto itself would give
                        // copies lying exactly on the originals.
                        if (target.Id != baseBlockInstance.Id)
                        {
                            targetInstances.Add(target);
                        }
                    }
                    break;
                }
                else if (res != GetResult.Option)
                {
                    break;
                }
            }
                    List<Transform> targetTransforms = new List<Transform>();


            foreach (var item in targetInstances )
            {
                // From here on only the placement of each target is needed.
                targetTransforms.Add(item.InstanceXform);
            }




            doc.Views.Redraw();
            if (baseBlock.Object().ObjectType == ObjectType.InstanceReference)
            {
                // A zero transform has no inverse, so the copying step is skipped entirely in that
                // case.
                if (!baseBlockInstance.InstanceXform.IsZeroTransformation)
                {
                    // If the base placement cannot be inverted, the command reports it and ends
                    // without adding anything.
                    if (!baseBlockInstance.InstanceXform.TryGetInverse(out var inverse))
                    {
                        RhinoApp.WriteLine("Could not invert transformation");
                        return Result.Success;
                    }

                    foreach (var instance in objs)
                    {
                        var rhinoObject = instance.Object();
                        if (rhinoObject.ObjectType == ObjectType.InstanceReference)
                        {
                            InstanceObject instanceObject = rhinoObject as InstanceObject;
                          
                            // For a block instance the result is an instance placement rather than
                            // transformed geometry: its placement is taken from base-block space into
                            // each target space.
                            foreach (var targetTransform in targetTransforms)
                            {
                                // Read right to left: the instance's own placement, then out of
                                // the base space, then into the target space. Example with
                                // translations: base at (10,0,0), target at (0,20,0) and instance
                                // at (12,0,0) give (2,0,0) relative to the base and (2,20,0) in
                                // the target.
                                var transform = targetTransform * inverse * instanceObject.InstanceXform;
                                doc.Objects.AddInstanceObject(instanceObject.InstanceDefinition.Index, transform, rhinoObject.Attributes.Duplicate());
                            }



                        }
                        else
                        {
                            // The inverse is applied once to a shared copy, which is then
                            // duplicated for each target so that every target transform starts
                            // from base-relative geometry.
                            GeometryBase geometryBase = rhinoObject.DuplicateGeometry();
                            geometryBase.Transform(inverse);
                            foreach (var targetTransform in targetTransforms)
                            {

                                GeometryBase duplicateGeometry = geometryBase.Duplicate();

                                duplicateGeometry.Transform(targetTransform);
                                // The duplicated attributes give each copy the source's layer,
                                // colour and other settings as its own attribute set.
                                doc.Objects.Add(duplicateGeometry, rhinoObject.Attributes.Duplicate());

                            }
                        }
                    }
                }
            }

            
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
