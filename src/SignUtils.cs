/*
 * Builds request signatures. Each public method collects its fields plus a fixed key as name-value
 * pairs and sorts them with the nested comparer. It then joins them as name=value text with no
 * separator and returns the lowercase hex MD5 of the UTF-8 bytes. The two methods differ only in
 * the fifth field, payid or type. Field names, sort order and join format all feed the signature,
 * so changing any of them changes every result.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

public class SignUtils
{
    private class QueryParameter
    {
        public string name = null;
        public string value = null;
        public QueryParameter(string name, string value)
        {
            this.name = name;
            this.value = value;
        }
    }

    // 计算得到参数签名
    public static string getPaymentVerifySign(string userId, string token, string timeStamp, string orderId, string payId)
    {
        List<QueryParameter> list = new List<QueryParameter>();
        list.Add(new QueryParameter("uid", userId));
        list.Add(new QueryParameter("token", token));
        list.Add(new QueryParameter("timestamp", timeStamp));
        list.Add(new QueryParameter("orderId", orderId));
        list.Add(new QueryParameter("payid", payId));
        list.Add(new QueryParameter("key", "SIGN_KEY_PLACEHOLDER"));
		// Sorting makes the joined text independent of the order the pairs were added in.
		list.Sort(new QueryParameterComparer());
		string param = MakeSign(list);
        return param;
    }

    // 计算得到参数签名（改变订单状态）
    public static string getUpdateOrderSign(string userId, string token, string timeStamp, string orderId, string type)
    {
        List<QueryParameter> list = new List<QueryParameter>();
        list.Add(new QueryParameter("uid", userId));
        list.Add(new QueryParameter("token", token));
        list.Add(new QueryParameter("timestamp", timeStamp));
        list.Add(new QueryParameter("orderId", orderId));
        list.Add(new QueryParameter("type", type));
        list.Add(new QueryParameter("key", "SIGN_KEY_PLACEHOLDER"));
		list.Sort(new QueryParameterComparer());
		string param = MakeSign(list);
        return param;
    }

    private class QueryParameterComparer: IComparer<QueryParameter> {

         #region IComparer Members

        public  int Compare(QueryParameter x, QueryParameter y) 
        {
            var result = x.name == y.value ? string.Compare(x.value, y.value) : string.Compare(x.name, y.name);
			return result;
        }
        #endregion
	}

    private static string MakeSign(IList<QueryParameter> parameters)
    {
        string param = NormalizeRequestParameters(parameters);
        string md5 = MD5(param).ToLower(); // to lower case
        return md5;
    }

    private static string NormalizeRequestParameters(IList<QueryParameter> parameters)
    {
        StringBuilder sb = new StringBuilder();
        QueryParameter p = null;
        for (int i = 0; i < parameters.Count; i++)
        {
            p = parameters[i];
            // Pairs are appended back to back, so token=ab followed by uid=7 gives
            // "token=abuid=7".
            sb.AppendFormat("{0}={1}", p.name, p.value);
        }
		string ans = sb.ToString();
		return ans;
    }

    private static string MD5(string password)
    {
        // The joined string is hashed as UTF-8 bytes, so non-ASCII values contribute their UTF-8
        // encoding.
        byte[] hashedDataBytes = Encoding.UTF8.GetBytes(password);
        try
        {
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
            byte[] hashedBytes = md5Hasher.ComputeHash(hashedDataBytes);
            string ret = string.Empty;
            foreach (var i in hashedBytes)
            {
                // Bytes below 16 get a leading zero, so every byte yields two hex digits and the
                // result is always 32 characters; for example, 0x0a becomes "0a".
                if (i < 16)
                {
                    ret += ("0" + i.ToString("x"));
                }
                else
                {
                    ret += i.ToString("x");
                }
            }
            return ret;
        }
        catch
        {
            throw;
        }
    }
}
