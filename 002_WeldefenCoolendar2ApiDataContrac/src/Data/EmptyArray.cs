namespace Weldefen.Coolendar2Api.DataContracts.Data
{
    /// <summary>
    /// One shared empty array per element type; callers may compare against it by reference.
    /// </summary>
    public static class EmptyArray<T>
    {
        public static readonly T[] Value = new T[0];
    }
}
