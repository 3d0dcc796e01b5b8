using PriveRia.BASE64.Encode;

namespace PriveRia
{
    // 访问令牌的内容，同 Args_Token
    public class bv<T1, T2, T3> : Args_Token<T1, T2, T3>
    {
        public bv(T1 appKey, T2 userToken, T3 timeStamp)
            : base(appKey, userToken, timeStamp)
        {
        }
    }
}
