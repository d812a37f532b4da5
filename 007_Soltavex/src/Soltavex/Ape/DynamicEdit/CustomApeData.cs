/*
 * Rhino user data that attaches an IControlBinder to an object; with the parameterless constructor
 * the binder stays null.
 */
using ApeCommon.Adapters;
using Rhino.DocObjects.Custom;

namespace Soltavex.Ape.DynamicEdit
{
    public class CustomApeData : UserData
    {
        public IControlBinder binder { get; set; }
        public CustomApeData() : base() { }
        public CustomApeData(IControlBinder binderData)
        {
            this.binder = binderData;
        }
    }
}
