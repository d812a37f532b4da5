/*
 * Lists the industries a user can pick, each with display text in a Description attribute, which
 * System.ComponentModel exposes through reflection.
 */
using System;
using System.ComponentModel;

[Serializable]
public enum IndustryUser
{
    /// <summary>
    /// Implicit values follow declaration order, AEC = 0 through NoSelection = 17, so inserting or
    /// reordering members changes any value stored as a number.
    /// </summary>
    [Description("AEC Architecture / Engineering / Construction")] AEC,
    [Description("Animation / Rendering")] Rendering,
    [Description("Arts & Crafts")] Arts,
    [Description("Automotive")] Automotive,
    [Description("Chemistry")] Chemistry,
    [Description("Education & Research")] Research,
    [Description("Furniture")] Furniture,
    [Description("Industrial Design")] IndustrialDesign,
    [Description("Jewelry")] Jewelry,
    [Description("Mechanical or Industrial Engineering")] MechanicalEngineering,
    [Description("Media Production")] MediaProduction,
    [Description("Medicine")] Medicine,
    [Description("MoldMaking")] MoldMaking,
    [Description("Reverse Engineering")] ReverseEngineering,
    [Description("Shipbuilding")] Shipbuilding,
    [Description("Software Development")] SoftwareDev,
    [Description("Other")] Other,
    [Description("No Selection")] NoSelection
}
