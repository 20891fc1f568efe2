/*
 * Holds the single API token that the controllers compare their token header against. It is loaded
 * once at construction from token.txt in the working directory.
 */
using System.IO;

namespace RendaZo.Services
{
    public class AuthenToken : IAuthenToken
    {
        public AuthenToken()
        {
            // The built-in default stays in effect only when token.txt is missing, and that
            // default is then written to a new file. An existing but empty file makes allLines[0]
            // throw.
            SetToken("YOUR_API_TOKEN");
            string path = "token.txt";
            if (File.Exists(path))
            {
                string[] allLines = File.ReadAllLines(path);
                SetToken(allLines[0]);
            }
            else
            {
                File.WriteAllText(path, "YOUR_API_TOKEN");
            }
        }
        private string _token;
        public bool CheckToken(string token)
        {
            // The comparison is exact and case-sensitive, so a missing header (null) fails while a
            // token is set.
            if (this._token == token)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public string GetToken()
        {
            return this._token;
        }

        public string SetToken(string token)
        {
            this._token = token;
            return this._token;
        }


    }
}
