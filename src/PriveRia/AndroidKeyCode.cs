/*
 * Names Android key event codes; only the back key, code 4, is listed.
 */
namespace PriveRia
{
    // 安卓按键码（android.view.KeyEvent）
    public enum AndroidKeyCode
    {
        KEYCODE_BACK = 4
    }
}
