/*
 * Wraps UserControl's type description so the forms designer treats generic or abstract control
 * types as a plain UserControl.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Betting
{
    /// <summary>
    /// Lets the designer show generic and abstract controls as a plain UserControl
    /// </summary>
    class ControlTypeDescriptionProvider : TypeDescriptionProvider
    {
        public ControlTypeDescriptionProvider()
            : base(TypeDescriptor.GetProvider(typeof(UserControl)))
        {
        }

        /// <summary>
        /// The designer reflects on UserControl for such types, because it cannot work with an open
        /// generic or abstract type.
        /// </summary>
        public override Type GetReflectionType(Type objectType, object instance)
        {
            if (objectType.IsGenericType || objectType.IsAbstract)
                return typeof(UserControl);

            return base.GetReflectionType(objectType, instance);
        }

        /// <summary>
        /// Creates a UserControl in place of a generic or abstract type; every other type is
        /// created by the wrapped provider.
        /// </summary>
        public override object CreateInstance(IServiceProvider provider, Type objectType, Type[] argTypes, object[] args)
        {
            if (objectType.IsGenericType || objectType.IsAbstract)
                objectType = typeof(UserControl);

            return base.CreateInstance(provider, objectType, argTypes, args);
        }
    }
}
