/*
 * Stand-in for the maker's agent framework: how its WCF capabilities are carried on this machine.
 * The framework serves and reaches them over named pipes at net.pipe://localhost/<path>, but Mono's
 * NetNamedPipeBinding fails ("IDuplexSessionChannel is not supported"). The addresses stay as the
 * code writes them and are carried over NetTcpBinding (no security, duplex works) on the loopback
 * interface instead: the net.pipe path becomes the tcp path, and the port is a stable hash of the
 * path (one port per host, since two Mono hosts cannot share a tcp port).
 *
 * Mono's WCF also hangs on operations returning Task<T>. Before a host or a client factory opens,
 * each such operation is described as returning T; the service side waits for the task and returns
 * its result, the client side hands the reply back as a completed Task<T>.
 */
using System;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading.Tasks;
using System.Xml;

namespace Torritix.Client.Framework.Security
{
    internal static class PipeLoopback
    {
        private const int FirstPort = 21000, PortCount = 8000;

        /// <summary>net.pipe://localhost/a/b/IC → net.tcp://127.0.0.1:port/a/b/IC.</summary>
        internal static Uri ToLoopback(string pipeAddress)
        {
            var uri = new Uri(pipeAddress);
            string path = uri.AbsolutePath.TrimEnd('/');
            uint hash = 2166136261;
            foreach (char c in path.ToLowerInvariant())
            {
                hash = unchecked((hash ^ c) * 16777619);
            }
            return new Uri($"net.tcp://127.0.0.1:{FirstPort + hash % PortCount}{path}");
        }

        internal static Binding CreateBinding()
        {
            return new NetTcpBinding(SecurityMode.None)
            {
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                MaxBufferPoolSize = int.MaxValue,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max
            };
        }

        /// <summary>Describes each Task&lt;T&gt; operation of the contract by T (see the file's head).</summary>
        internal static void PrepareContract(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                Type returnType = operation.SyncMethod?.ReturnType;
                if (returnType == null || !returnType.IsGenericType || returnType.GetGenericTypeDefinition() != typeof(Task<>)
                    || operation.Messages.Count < 2)
                {
                    continue;
                }
                Type resultType = returnType.GetGenericArguments()[0];
                operation.Messages[1].Body.ReturnValue.Type = resultType;
                operation.Behaviors.Add(new TaskResultBehavior(resultType));
            }
        }

        private sealed class TaskResultBehavior : IOperationBehavior
        {
            private readonly Type resultType;

            internal TaskResultBehavior(Type resultType)
            {
                this.resultType = resultType;
            }

            public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
            {
                dispatchOperation.Invoker = new TaskWaitingInvoker(dispatchOperation.Invoker);
            }

            public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
            {
                clientOperation.Formatter = new TaskReplyFormatter(clientOperation.Formatter, resultType);
            }

            public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters) { }

            public void Validate(OperationDescription operationDescription) { }
        }

        private sealed class TaskWaitingInvoker : IOperationInvoker
        {
            private readonly IOperationInvoker inner;

            internal TaskWaitingInvoker(IOperationInvoker inner)
            {
                this.inner = inner;
            }

            public bool IsSynchronous => true;

            public object[] AllocateInputs() => inner.AllocateInputs();

            public object Invoke(object instance, object[] inputs, out object[] outputs)
            {
                var task = (Task)inner.Invoke(instance, inputs, out outputs);
                task.GetAwaiter().GetResult();
                return task.GetType().GetProperty("Result").GetValue(task);
            }

            public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
            {
                throw new NotSupportedException();
            }

            public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
            {
                throw new NotSupportedException();
            }
        }

        private sealed class TaskReplyFormatter : IClientMessageFormatter
        {
            private static readonly MethodInfo fromResult = typeof(Task).GetMethod(nameof(Task.FromResult));
            private readonly IClientMessageFormatter inner;
            private readonly MethodInfo wrap;

            internal TaskReplyFormatter(IClientMessageFormatter inner, Type resultType)
            {
                this.inner = inner;
                wrap = fromResult.MakeGenericMethod(resultType);
            }

            public Message SerializeRequest(MessageVersion messageVersion, object[] parameters)
            {
                return inner.SerializeRequest(messageVersion, parameters);
            }

            public object DeserializeReply(Message message, object[] parameters)
            {
                return wrap.Invoke(null, new[] { inner.DeserializeReply(message, parameters) });
            }
        }
    }
}
