/*
 * Command contract pairing Execute with Unexecute, plus a resultedFromPreviousAction flag.
 */
namespace ApeCommon.Data
{
    public interface ICommand
    {
        bool resultedFromPreviousAction { get; set; }
        void Execute();
        void Unexecute();
    }
}
