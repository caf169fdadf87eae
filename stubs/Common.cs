// Stand-in for GALREVAN.Framework.Common: a page of a list, and the mapper that skips null members.
using System.Collections.Generic;
using AutoMapper;

namespace GALREVAN.Framework.Common
{
    public class Pagination<T>
    {
        public List<T> Items { get; set; }
        public int TotalCount { get; set; }
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
    }

    public static class AutoMapperUtils
    {
        /// <summary>
        /// A mapper that copies every source member whose value is not null.
        /// </summary>
        public static IMapper GetIgnoreNullMapper<TSource, TDestination>()
        {
            var configuration = new MapperConfiguration(cfg => cfg.CreateMap<TSource, TDestination>()
                .ForAllMembers(options => options.Condition((source, destination, member) => member != null)));
            return configuration.CreateMapper();
        }
    }
}
