using System;
using System.Security.Cryptography;
using System.Text;
using VideoOS.Transact.Util;

namespace VideoOS.Transact
{
    /// <summary>
    /// Checks the tokens that web service callers send: the product's token is the Base64 of the MD5
    /// of the installation's TransactId.
    /// </summary>
    public class TokenCache : MarshalByRefObject
    {
        private string _transactId;
        private string _token;

        /// <summary>
        /// True if the token is the one of this installation
        /// </summary>
        public bool IsTokenValid(string token)
        {
            string transactId = TransactGlobals.TransactId.ToString();
            lock (this)
            {
                if (_token == null || _transactId != transactId)
                {
                    using (MD5 md5 = MD5.Create())
                    {
                        _token = Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(transactId)));
                    }
                    _transactId = transactId;
                }
                return _token == token;
            }
        }
    }
}
