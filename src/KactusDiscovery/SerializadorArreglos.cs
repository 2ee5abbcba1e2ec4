using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Mono ignora [ServiceKnownType] en las operaciones síncronas; este serializador agrega object[]
    /// a los tipos conocidos de cada operación. Lo usan el cliente y el servidor.
    /// </summary>
    public class SerializadorArreglos : DataContractSerializerOperationBehavior
    {
        public SerializadorArreglos(OperationDescription operacion) : base(operacion)
        {
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            knownTypes.Add(typeof(object[]));
            return base.CreateSerializer(type, name, ns, knownTypes);
        }

        public static void Aplicar(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operacion in endpoint.Contract.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new SerializadorArreglos(operacion));
            }
        }
    }
}
