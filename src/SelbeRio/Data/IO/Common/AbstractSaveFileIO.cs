/*
 * Base for save-file I/O classes: creates a crypto object from T and checks whether text parses as
 * JSON.
 */
using SelbeRio.SimpleJSON;

namespace SelbeRio.Data.IO.Common
{
    public abstract class AbstractSaveFileIO<T> where T : ICrypto, new()
    {
        protected ICrypto crypto = new T();

        protected bool TryVerify(string contents)
        {
            try
            {
                JSON.Parse(contents);
                return true;
            }
            catch
            {
                // Any exception from parsing counts as invalid.
                return false;
            }
        }
    }
}
