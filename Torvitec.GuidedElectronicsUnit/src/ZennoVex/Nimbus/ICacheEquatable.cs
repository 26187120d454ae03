namespace ZennoVex.Nimbus
{
    internal interface ICacheEquatable
    {
        /// <summary>
        /// true if and only if obj is equal to "this".
        /// </summary>
        bool IsEqualTo(object obj);
    }
}
