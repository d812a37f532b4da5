/*
 * Collects the user-facing prompt texts as compile-time constants: instructions for picking
 * points, blocks, surfaces and objects, short answer labels, and one confirmation question.
 * Because these are const, each value is copied into code in other assemblies when that code is
 * compiled, so changing a text needs those assemblies rebuilt.
 */
using System;

namespace Soltavex.RhinoUtils
{
    public static class PromptMessages
    {
        public const string SelectPoint = "Select a point";
        public const string SelectBlock = "Select block";
        public const string SelectBlocksShowPlane = "Select blocks to show plane";
        public const string BakePlane = "Add plane as Object";
        /// <summary>
        /// Yes, No and Options are single words rather than full sentences.
        /// </summary>
        public const string Yes = "Yes";
        public const string No = "No";
        public const string Options = "Options";
        public const string SelectObjForBlock = "Select objects to define block";
        public const string SelectPlaneOrigin = "Select the origin for plane";
        public const string SelectPointXDirection = "Select a point in the X direction";
        public const string SelectPointYDirection = "Select a point in the Y direction";
        public const string SelectObjectForPlanarity = "Select objects to check planarity";
        /// <summary>
        /// This entry is phrased as a question, unlike the rest, which are instructions or labels.
        /// </summary>
        public const string PromtReplaceBlock = "Do you want to replace it?";
        public const string SelectFirstSurface = "Select first surface";
        public const string SelectSecondSurface = "Select second surface";
        public const string PressEnterToCreate = "Press Enter to create";
    }
}
