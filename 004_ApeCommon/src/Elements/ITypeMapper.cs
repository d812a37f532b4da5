/*
 * Contract giving new type and assembly names for a settable TypeName.
 */
namespace ApeCommon.Elements
{
    public interface ITypeMapper
    {
        string TypeName { set; get; }
        string GetNewAssemblyName(string assemblyName);
        string GetNewTypeName();
    }
}
