/*
 * Lets string.IsNullOrEmpty be called as an extension method, which also works on a null string
 * reference.
 */
namespace MallMiniGame
{
    public static class StringExetensions
    {
        public static bool isNullOrEmpty(this string _str)
        {
            return string.IsNullOrEmpty(_str);
        }
    }
}
