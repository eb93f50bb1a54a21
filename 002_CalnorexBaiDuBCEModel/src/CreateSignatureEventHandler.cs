namespace Calnorex.BaiDuBCE.Model
{
    /// <summary>
    /// 自定义认证方法
    /// </summary>
    /// <param name="path">请求路径</param>
    /// <param name="queryString">请求URL部分 不带？</param>
    /// <param name="headers">header参数部分 作数字签名</param>
    /// <param name="httpMethod">http方法</param>
    public delegate string CreateSignatureEventHandler(
             string path
             , string queryString
             , string headers
             , string httpMethod
             , int expiration_in_seconds = 1800);
}
