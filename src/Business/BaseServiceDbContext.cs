/*
 * Entity Framework Core session over the organisation, customer group and feedback tables, which
 * the services query through BaseService.Query so that each read is limited to one application.
 */
using GALREVAN.BaseService.Entities;
using Microsoft.EntityFrameworkCore;

namespace GALREVAN.BaseService.Business
{
    public class BaseServiceDbContext : DbContext
    {
        public BaseServiceDbContext(DbContextOptions<BaseServiceDbContext> options) : base(options)
        {
        }

        public DbSet<Organization> Organizations { get; set; }
        public DbSet<ResCustomerGroup> ResCustomerGroups { get; set; }
        public DbSet<Feedback> Feedbacks { get; set; }
    }
}
