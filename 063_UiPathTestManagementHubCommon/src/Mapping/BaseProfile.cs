/*
 * AutoMapper profile that maps DateTime to a zero-offset DateTimeOffset; clearing Kind keeps the
 * clock value and avoids the constructor rejecting Local times.
 */
using AutoMapper;

using System;

namespace UiPath.TestManagementHub.Common.Mapping
{
    public class BaseProfile : Profile
    {
        public BaseProfile()
        {
            CreateMap<DateTime, DateTimeOffset>().ConvertUsing(src => new DateTimeOffset(DateTime.SpecifyKind(src, DateTimeKind.Unspecified), TimeSpan.Zero));
        }
    }
}
