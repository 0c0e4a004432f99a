/*
 * Binds every serialized type name to the currently executing assembly, ignoring the recorded
 * assembly name; if either name is null or empty, or the type isn't found, null is returned.
 */
using System;
using System.Reflection;

public sealed class VersionDeserializationBinder : System.Runtime.Serialization.SerializationBinder
{
        public override Type BindToType(String assemblyName, String typeName)
		{
				if ((!String.IsNullOrEmpty(assemblyName)) && (!String.IsNullOrEmpty(typeName)))
				{
						Type typeToDeserialize = null;

						assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;

						// The following line of code returns the type.
						typeToDeserialize = System.Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));

						return typeToDeserialize;
				}

				return null;
		}
}
