namespace IxvoNix.Core.DataIO.Scripts.Base
{
    /// <summary>
    /// Base of the byte sequences a script line names: the bytes sent to the device
    /// (<see cref="Models.OutputSequence"/>) and the bytes expected back (<see cref="Models.InputSequence"/>).
    /// </summary>
    public abstract class Sequence
    {
    }
}
