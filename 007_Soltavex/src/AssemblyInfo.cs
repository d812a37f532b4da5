using System;
using Rhino.PlugIns;
using System.Runtime.InteropServices;

// Plug-in Description Attributes - all of these are optional.
// These will show in Rhino's option dialog, in the tab Plug-ins.
[assembly: PlugInDescription(DescriptionType.Address, "Example Street 1, Example City")]
[assembly: PlugInDescription(DescriptionType.Country, "Denmark")]
[assembly: PlugInDescription(DescriptionType.Email, "info@vendor.example")]
[assembly: PlugInDescription(DescriptionType.Phone, "")]
[assembly: PlugInDescription(DescriptionType.Fax, "")]
[assembly: PlugInDescription(DescriptionType.Organization, "Example Vendor")]
[assembly: PlugInDescription(DescriptionType.UpdateUrl, "https://updates.vendor.example/ape")]
[assembly: PlugInDescription(DescriptionType.WebSite, "https://wiki.vendor.example/en/ape")]

// The following GUID is for the ID of the typelib if this project is exposed to COM
// This will also be the Guid of the Rhino plug-in
[assembly: Guid("15608752-1e6b-4673-a6ce-6eb2aff6e09f")]
