/*
 * Filter, sort and page values for organisation lists. ParentCode and Type apply only when not
 * empty, and CurrentPage counts from 1.
 */
namespace GALREVAN.BaseService.Business.ViewModels
{
    public class OrganizationQueryModel
    {
        public string ParentCode { get; set; }
        public string Type { get; set; }
        public string Sort { get; set; }
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
    }
}
