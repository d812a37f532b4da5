// Stand-in for the enumerations of Grasshopper.Kernel (McNeel's Grasshopper.dll).
using System;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess
    {
        item = 0,
        list = 1,
        tree = 2,
    }

    public enum GH_RuntimeMessageLevel
    {
        Blank = 0,
        Remark = 1,
        Warning = 10,
        Error = 20,
    }

    [Flags]
    public enum GH_Exposure
    {
        hidden = -1,
        dropdown = 1,
        primary = 2,
        secondary = 4,
        tertiary = 8,
        quarternary = 16,
        quinary = 32,
        senary = 64,
        septenary = 128,
        octonary = 256,
        obscure = 65536,
    }

    public enum GH_GetterResult
    {
        success = 0,
        cancel = 1,
        accept = 2,
    }

    public enum GH_ParameterSide
    {
        Input = 0,
        Output = 1,
    }

    public enum GH_ParamKind
    {
        unknown = 0,
        floating = 1,
        input = 2,
        output = 3,
    }

    public enum GH_ParamWireDisplay
    {
        @default = 0,
        faint = 1,
        hidden = 2,
    }

    public enum GH_DataMapping
    {
        None = 0,
        Flatten = 1,
        Graft = 2,
    }

    public enum GH_SolutionPhase
    {
        Blank = 0,
        Collecting = 1,
        Collected = 2,
        Computing = 3,
        Computed = 4,
        Failed = 5,
    }

    public enum GH_SolutionState
    {
        Idle = 0,
        Computing = 1,
    }

    public enum GH_DocumentContext
    {
        None = 0,
        Loaded = 1,
        Unloaded = 2,
        Open = 3,
        Close = 4,
        Lock = 5,
        Unlock = 6,
    }

    public enum GH_Conversion
    {
        Primary = 0,
        Secondary = 1,
        Both = 2,
    }

    public enum GH_ObjectResponse
    {
        Ignore = 0,
        Capture = 1,
        Release = 2,
        Handled = 3,
    }

    public enum GH_ObjectEventType
    {
        Custom = 0,
        NickName = 1,
        NickNameAccepted = 2,
        Icon = 3,
        IconDisplayMode = 4,
        Layout = 5,
        Enabled = 6,
        Preview = 7,
        Sources = 8,
        PersistentData = 9,
        DataMatching = 10,
        Options = 11,
    }
}
