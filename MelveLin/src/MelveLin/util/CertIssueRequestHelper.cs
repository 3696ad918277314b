namespace MelveLin.util
{
	public class CertIssueRequestHelper
	{
        #region "定数"
        //////////////////////////////////////////////////////////
        // CR_IN_BASE64 =  1 : 入力 — base64 
        // CR_IN_PKCS10 =  256 : PKCS 10
        // CR_OUT_BASE64 = 1 : 出力 — base64
        // CR_OUT_BINARY = 2 : 出力 — バイナリ
        // CR_OUT_BASE64HEADER = 0 : 出力 — ヘッダー付き並列 base64
        private const int CR_IN_BASE64 =  1;
        /// <summary>
        /// Input flags are ORed into one value, so a base64-encoded PKCS 10 request is CR_IN_BASE64
        /// | CR_IN_PKCS10 = 257.
        /// </summary>
        private const int CR_IN_PKCS10 =  256;
        private const int CR_OUT_BASE64 = 1;
        private const int CR_OUT_BINARY = 2;
        /// <summary>
        /// Output format values are alternatives, and this one is zero, so passing no output flag
        /// selects it.
        /// </summary>
        private const int CR_OUT_BASE64HEADER = 0;
        #endregion
	}
}
