using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace MELRONIX.Model
{
    /// <summary>
    /// Reads a queue saved by an earlier build: every type is looked up in this assembly, whatever
    /// version the file names.
    /// </summary>
    public class Version1ToVersion2DeserializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Assembly.GetExecutingAssembly().GetType(typeName);
            return type != null ? type : Type.GetType(typeName + ", " + assemblyName);
        }
    }
}
