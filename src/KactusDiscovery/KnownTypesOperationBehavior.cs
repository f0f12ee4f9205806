using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Serializes each operation with its own [ServiceKnownType] types. Mono's WCF passes them to
    /// the serializer only for async operations, so an object[] in an object parameter fails on a
    /// synchronous one; on .NET Framework this changes nothing. Both ends of a channel apply it.
    /// </summary>
    public class KnownTypesOperationBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operation;

        public KnownTypesOperationBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, operation.KnownTypes);
        }

        /// <summary>
        /// Puts this behavior in place of the default one on every operation of the endpoint.
        /// </summary>
        public static void ApplyTo(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription op in endpoint.Contract.Operations)
            {
                op.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                op.Behaviors.Add(new KnownTypesOperationBehavior(op));
            }
        }
    }
}
