/*
 * Generic holder for the three token values. The constructor sets all three, and the public
 * properties let a JSON serializer read them.
 */
namespace PriveRia.BASE64.Encode
{
    // 访问令牌的内容，以 LitJson 写成 {"AppKey":..,"UserToken":..,"TimeStamp":..} 后加密
    public class Args_Token<T1, T2, T3>
    {
        public T1 AppKey { get; set; }
        public T2 UserToken { get; set; }
        public T3 TimeStamp { get; set; }

        public Args_Token(T1 appKey, T2 userToken, T3 timeStamp)
        {
            AppKey = appKey;
            UserToken = userToken;
            TimeStamp = timeStamp;
        }
    }
}
