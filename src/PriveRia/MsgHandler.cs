using SimpleJSON;

namespace PriveRia
{
    // 接口应答回调
    public delegate void MsgHandler(JSONNode N);
}
