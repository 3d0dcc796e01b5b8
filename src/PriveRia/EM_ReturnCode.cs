/*
 * Names only the success code, 1, which is compared against a reply's ReturnCode.
 */
namespace PriveRia
{
    // 接口应答的 ReturnCode
    public enum EM_ReturnCode
    {
        HTTPApiCode_Success = 1
    }
}
