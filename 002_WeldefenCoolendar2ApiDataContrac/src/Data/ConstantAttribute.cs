using System;

namespace Weldefen.Coolendar2Api.DataContracts.Data
{
    /// <summary>
    /// Marks a field as a documented default or contract constant. Nothing reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ConstantAttribute : Attribute
    {
    }
}
