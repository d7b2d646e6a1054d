namespace ExtensionMethods
{
    /// <summary>
    /// English ordinals for ranks: 1.ToOrdinal() is "1st", 12.OrdinalSuffix() is "th".
    /// </summary>
    public static class OrdinalExtensions
    {
        public static string ToOrdinal(this int number)
        {
            return number + number.OrdinalSuffix();
        }

        /// <summary>
        /// 11, 12 and 13 take "th" like any number whose last digit is not 1, 2 or 3.
        /// </summary>
        public static string OrdinalSuffix(this int number)
        {
            if (number % 100 >= 11 && number % 100 <= 13)
                return "th";

            switch (number % 10)
            {
                case 1: return "st";
                case 2: return "nd";
                case 3: return "rd";
            }
            return "th";
        }
    }
}
