/*
 * Exchanges the values of two variables of any type through a temporary.
 */
namespace BelmeZa
{
    internal static class IglooHelper
    {
        public static void Swap<T>(ref T aLeft, ref T aRight)
        {
            T vTemp = aLeft;
            aLeft = aRight;
            aRight = vTemp;
        }
    }
}
