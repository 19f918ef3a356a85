
/*
 * Formats a BinderType as "MQ000" plus its integer value, so 12 becomes "MQ00012".
 */
namespace ChangeOfColor
{
    public static class BinderTypeExtension
    {
        public static string ToString(this BinderType enumerator)
        {
            int nr = (int)enumerator;
            return "MQ000" + nr.ToString();
        }
    }
}
