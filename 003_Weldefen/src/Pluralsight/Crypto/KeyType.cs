namespace Pluralsight.Crypto
{
    /// <summary>
    /// The type of security key
    /// http://social.msdn.microsoft.com/forums/en-US/vbgeneral/thread/bd5a7a1f-7152-4c04-a769-dd93bad3852a/
    /// </summary>
    enum KeyType : int
    {
        /// <summary>
        /// Exchange and Signature keep the values 1 and 2, so code that stores or passes them as
        /// numbers reads them the same way.
        /// </summary>
        Exchange = 1,
        Signature = 2
    }
}
