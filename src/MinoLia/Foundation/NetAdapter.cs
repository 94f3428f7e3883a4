/*
 * Abstract base for network storage adapters that holds the server address, port number and
 * default namespace for subclasses to fill.
 */
using System.Runtime.Serialization.Formatters.Binary;

namespace MinoLia.Foundation
{
    public abstract class NetAdapter : CStrageAdapter
    {
        protected string defaultNamespace;
        protected string serverIP;
        protected int portNo;

        public NetAdapter(ParamsDoc paramsDoc) : base(paramsDoc) 
        { }

    }
}
