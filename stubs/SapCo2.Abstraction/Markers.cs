// Stand-in for the SAP RFC client library's abstractions: the marker interfaces of a call's input, output and table rows.
namespace SapCo2.Abstraction
{
    public interface IRfcInput { }

    public interface IRfcOutput { }

    public interface IBapiInput { }

    public interface IBapiOutput { }

    public interface ISapTable { }
}
