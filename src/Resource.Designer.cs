using _Microsoft.Android.Resource.Designer;

namespace PELRAFEN
{
    public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant
    {
    }
}
