namespace QUADETOR.Structures
{
    /// <summary>
    /// Unframed bytes of a raw exchange (AbstractChannel.communicate(MessageRaw, int)).
    /// </summary>
    public class MessageRaw : ByteArray
    {
        public MessageRaw(byte[] bytes)
            : base(bytes) { }
    }
}
