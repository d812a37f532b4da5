/*
 * Holds a fixed table of component GUIDs that are flagged with a user message, looked up through
 * static methods. GetRestrictedComponent matches a document object by its ComponentGuid. For
 * entries marked as needing a check, it calls Check, and a passing check clears the restriction.
 * Check only knows how to test the "Make2D" entry, by reading that component's AutoCompute
 * property dynamically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Rhino.Geometry;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using System.Dynamic;
using Soltavex.Ape.Grasshopper.Components;

namespace Soltavex.Ape.Grasshopper.Helpers
{
    public class RestrictedComponentsServer
    {
        /// <summary>
        /// The three solver entries do not need checking and are always reported. Only the Make2D
        /// entry is checked, and it is released when that component's automatic option is on.
        /// </summary>
        internal static List<RestrictedComponent> RestrictedComponents = new List<RestrictedComponent>
        {
            new RestrictedComponent( new Guid("0febdb68-70bd-4882-b5e4-f68d1cddc4ae"),"BouncySolver", "BouncySolver is currently not supported. Please use ZombieSolver instead.", false),
            new RestrictedComponent(new Guid("313490f5-8e38-4dde-9e9a-05e4d739b35d"),"Solver", "Kangaroo Solver is currently not supported. Please use ZombieSolver instead.",false),
            new RestrictedComponent(new Guid("fa27771b-cf25-4a21-bf31-8bb20a7822b3"),"StepSolver", "StepSolver is currently not supported. Please use ZombieSolver instead.", false),
            new RestrictedComponent(new Guid("96e40f6b-ba46-4102-bf15-ebf90471f4a0"), "Make2D", "Please turn on the 'Automatic' option in Make2D component", true)
        };

        private static RestrictedComponentsServer restrictedComponentServer;
        private RestrictedComponentsServer()
        {
        }

        /// <summary>
        /// Creates the single instance lazily on first access; the lookups themselves are static
        /// and do not need it.
        /// </summary>
        public static RestrictedComponentsServer Instance => restrictedComponentServer ?? (restrictedComponentServer = new RestrictedComponentsServer());

        /// <summary>
        /// Matches on GUID alone and ignores NeedsChecking, so the Make2D GUID counts as restricted
        /// even when its check would pass.
        /// </summary>
        public static bool IsRestricted(Guid id) => RestrictedComponents.Where(x => x.ComponentID == id).FirstOrDefault() != null;

        /// <summary>
        /// Returns null for an unknown GUID or a passing check; otherwise returns the entry, whose
        /// Message explains the restriction.
        /// </summary>
        public static RestrictedComponent GetRestrictedComponent(IGH_DocumentObject docObject)
        {
            var foundRestrictedComponent = RestrictedComponents.Where(x => x.ComponentID == docObject.ComponentGuid).FirstOrDefault();
            if (foundRestrictedComponent != null)
            {
                if (foundRestrictedComponent.NeedsChecking)
                {
                    if (foundRestrictedComponent.Check(docObject))
                    {
                        return null;
                    }
                    return foundRestrictedComponent;
                }
                return foundRestrictedComponent;
            }
            return null;
        }
    }

    public class RestrictedComponent
    {
        public Guid ComponentID { get; private set; }

        public string Name { get; private set; }

        public string Message { get; private set; }

        public bool NeedsChecking { get; private set; }

        public bool Checked { get; private set; }

        public RestrictedComponent(Guid id, string name, string message, bool needsChecking)
        {
            this.ComponentID = id;
            this.Name = name;
            this.Message = message;
            this.NeedsChecking = needsChecking;
        }

        /// <summary>
        /// Returns true only for a GH_Component whose entry is named "Make2D" and whose AutoCompute
        /// reads as true.
        /// </summary>
        public bool Check(IGH_DocumentObject docObject)
        {
            if (docObject is GH_Component gH_Component)
            {
                if (Name == "Make2D")
                {
                    try
                    {
                        dynamic component = gH_Component;
                        // The dynamic read and the bool conversion both run inside the try, so a
                        // missing property or a non-bool value becomes false.
                        return component.AutoCompute;
                    }
                    catch
                    {
                        return false;
                    }
                    finally
                    {
                        // Checked is set even when the read throws, because this sits in the
                        // finally block.
                        Checked = true;
                    }
                }
            }
            return false;
        }
    }
}
