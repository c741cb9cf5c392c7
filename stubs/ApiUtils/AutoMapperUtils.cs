// Stand-in for the shared framework's mapper helper; Mapster does the mapping.
using Mapster;

namespace GALREVAN.Framework.ApiUtils.Utils
{
    public static class AutoMapperUtils
    {
        public static TDestination AutoMap<TSource, TDestination>(TSource source)
        {
            return source.Adapt<TSource, TDestination>();
        }
    }
}
