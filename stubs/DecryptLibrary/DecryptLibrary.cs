// Stand-in for the maker's DecryptLibrary. The real library holds the maker's keys and is what validates
// the product licence; those keys can't be had, so this stand-in refuses every call. No licence passes it.
namespace DecryptLibrary
{
    public static class DecryptLibrary
    {
        public static string DecryptData(string strEncryptedString)
        {
            throw new System.NotSupportedException("DecryptLibrary stand-in: the maker's keys are not available, nothing can be decrypted");
        }
    }
}
