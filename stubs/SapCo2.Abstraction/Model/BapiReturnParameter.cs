// Stand-in for the SAP RFC client library's BAPI return structure; no part reads its fields.
namespace SapCo2.Abstraction.Model
{
    public class BapiReturnParameter
    {
    }
}
