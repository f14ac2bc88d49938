using System;

namespace Galvetix.Welnotra.Utils.PropertyAttributes
{
    /// <summary>
    /// Marks a serialized field that the scene must fill.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RequireReferenceAttribute : Attribute {}
}
