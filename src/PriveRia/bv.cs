namespace PriveRia
{
    // 访问令牌的内容（同 Args_Token），以 LitJson 写成 {"AppKey":..,"UserToken":..,"TimeStamp":..} 后加密
    public class bv<T1, T2, T3>
    {
        public T1 AppKey { get; set; }
        public T2 UserToken { get; set; }
        public T3 TimeStamp { get; set; }

        public bv(T1 appKey, T2 userToken, T3 timeStamp)
        {
            AppKey = appKey;
            UserToken = userToken;
            TimeStamp = timeStamp;
        }
    }
}
