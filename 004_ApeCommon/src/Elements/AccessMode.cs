using ApeCommon.MetaData;

namespace ApeCommon.Elements
{
    /// <summary>
    /// Which element methods can be called.
    /// </summary>
    public enum AccessMode
    {
        Purchased, //Accessible function if its removal would cause the element to not function
        Restricted, //Standard accesible function if its removal would cause the element to not function
        All,//All methods are accessible, including performance restricted and dependency methods
        None,//No method is accessible
        DEFAULT//Elements that do not say their own mode
    }
}
