using System;

namespace Weldefen.CoolendarCommonApi.DataContracts
{
    public static class DataContractBaseExtensions
    {
        /// <summary>
        /// Returns a normalized, validated and frozen copy; the source is left as it is. T needs a
        /// constructor taking a T to copy from. A null source gives null.
        /// </summary>
        public static T CopyNNormalizeNValidateNFreeze<T>(this T source) where T : DataContractBase
        {
            if ((object)source == null) { return null; }
            var item = (T)Activator.CreateInstance(typeof(T), new object[] { source });
            item.NormalizeNValidate();
            item.Freeze();
            return item;
        }
    }
}
