using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace CALLAZA.Base.Hash
{
    #region  Hashing
    /// <summary>
    /// Salted one-way hash: SHA-256 over the salt followed by the text's bytes in the given
    /// encoding, returned as Base64 (44 characters). The same salt and text always give the same
    /// string, so a stored hash is checked by comparing strings.
    /// </summary>
    public class CALLAZA_Hashing
    {
        #region  Constructor
        public CALLAZA_Hashing(byte[] callaza_a_Salt, Encoding callaza_a_Encoding)
        {
            callaza_i_Salt = callaza_a_Salt;
            callaza_i_Encoding = callaza_a_Encoding;
        }
        #endregion
        #region  Variables
        private byte[] callaza_i_Salt;
        private Encoding callaza_i_Encoding;
        #endregion
        #region  Methods
        public string CALLAZA_m_ComputeHash(string callaza_a_sText)
        {
            using (SHA256 callaza_l_Sha = SHA256.Create())
            {
                return Convert.ToBase64String(callaza_l_Sha.ComputeHash(callaza_i_Salt.Concat(callaza_i_Encoding.GetBytes(callaza_a_sText)).ToArray()));
            }
        }
        #endregion
    }
    #endregion
}
