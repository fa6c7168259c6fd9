/*
 * Wraps an Entity Framework ObjectContext around the container named GARVAROModelContainer,
 * exposing Task and Scenario entity sets and methods that add new entities to them. Every
 * constructor turns on lazy loading, so related entities load on first navigation. Each set is
 * created on first read and then cached.
 */
namespace GARVARO.Data
{
    using System.Data.EntityClient;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    
    public class GARVAROModelContainer : ObjectContext
    {
        /// <summary>
        /// Mono's System.Data.Entity lacks the schema resources that reading the model needs, and
        /// asks for them; EntityFramework.dll carries them under the same names.
        /// </summary>
        static GARVAROModelContainer()
        {
            // Registered in the static constructor, so it is added once per AppDomain, before any
            // instance exists. Returning null for other resource names leaves them to other
            // handlers.
            System.AppDomain.CurrentDomain.ResourceResolve += (sender, args) =>
                args.Name.StartsWith("System.Data.Resources.") ? System.Reflection.Assembly.Load("EntityFramework") : null;
        }

        /// <summary>
        /// Reads the connection string named GARVAROModelContainer from the application
        /// configuration.
        /// </summary>
        public GARVAROModelContainer()
            : base("name=GARVAROModelContainer", "GARVAROModelContainer")
        {
            ContextOptions.LazyLoadingEnabled = true;
        }
        /// <summary>
        /// The container name stays fixed whatever connection string is supplied.
        /// </summary>
        public GARVAROModelContainer(string connectionString)
            : base(connectionString, "GARVAROModelContainer")
        {
            ContextOptions.LazyLoadingEnabled = true;
        }
        public GARVAROModelContainer(EntityConnection connection)
            : base(connection, "GARVAROModelContainer")
        {
            ContextOptions.LazyLoadingEnabled = true;
        }
        private ObjectSet<Task> _Tasks;
        public ObjectSet<Task> Tasks
        {
            get
            {
                // The set is built only on the first read; later reads return the same cached
                // instance.
                if ((_Tasks == null))
                {

                    _Tasks = CreateObjectSet<Task>("Tasks");
                }

                return _Tasks;
            }
        }

        private ObjectSet<Scenario> _Scenarios;
        public ObjectSet<Scenario> Scenarios
        {
            get
            {
                if ((_Scenarios == null))
                {

                    _Scenarios = CreateObjectSet<Scenario>("Scenarios");
                }

                return _Scenarios;
            }
        }

        public void AddToTasks(Task task)
        {
            // The task is only marked for insertion; it reaches the store when SaveChanges is
            // called.
            AddObject("Tasks", task);
        }


        public void AddToScenarios(Scenario scenario)
        {
            AddObject("Scenarios", scenario);
        }
    }
}
