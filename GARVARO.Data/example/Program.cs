using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace GARVARO.Data.Example
{
    /// <summary>
    /// Example of the Data part: creates the database from schema.sql when it's missing, adds a
    /// scenario with the tasks named on the command line, then lists every scenario with its tasks.
    /// Start: GARVARO.Data.Example.exe [task description ...]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            CreateDatabase();

            using (var context = new GARVAROModelContainer())
            {
                var scenario = Scenario.CreateScenario(Guid.NewGuid(), "Scenario of " + DateTime.Now, "New", "");
                foreach (string description in args)
                    scenario.Tasks.Add(Task.CreateTask(Guid.NewGuid(), description, "CalculatePi", "New", 0, 0, ""));
                context.AddToScenarios(scenario);
                context.SaveChanges();
            }

            // A new context, so the tasks are loaded lazily from the database.
            using (var context = new GARVAROModelContainer())
            {
                foreach (var scenario in context.Scenarios.ToList())
                {
                    Console.WriteLine("{0} [{1}]", scenario.Description, scenario.Status);
                    foreach (var task in scenario.Tasks)
                        Console.WriteLine("    {0} [{1}]", task.Description, task.Status);
                }
            }
        }

        /// <summary>
        /// Creates garvaro.db, where |DataDirectory| points, from schema.sql when it is missing.
        /// </summary>
        public static void CreateDatabase()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string database = Path.Combine(folder, "garvaro.db");
            if (File.Exists(database))
                return;

            using (var connection = new SQLiteConnection("Data Source=" + database))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = File.ReadAllText(Path.Combine(folder, "schema.sql"));
                command.ExecuteNonQuery();
            }
        }
    }
}
