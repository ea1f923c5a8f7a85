using System;

namespace MovieMaker.Infrastructure.Attributes
{
    /// <summary>
    /// Marks the constructor the module loader calls, with its parameters resolved from the
    /// service container.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor)]
    public class SetupAttribute : Attribute
    {
    }
}
