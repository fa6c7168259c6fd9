/*
 * Checks that a scenario and its tasks survive storage through three separate model containers.
 * The first saves a scenario with two tasks. The second reloads it, counts the tasks, updates one
 * and deletes the other. The third confirms that only the updated task remains with its fields
 * intact.
 */
using System;
using System.Data;
using System.Linq;
using GARVARO.Data;
using Xunit;

namespace GARVARO.Tests
{
    public class DataTests
    {
        [Fact]
        public void ScenariosKeepTheirTasks()
        {
            GARVARO.Data.Example.Program.CreateDatabase();
            // The description is made unique so that Single matches only this run's scenario, even
            // when rows from earlier runs are still in the database.
            string description = Stage.UniqueName("scenario");
            using (var context = new GARVAROModelContainer())
            {
                var scenario = Scenario.CreateScenario(Guid.NewGuid(), description, "New", "");
                scenario.Tasks.Add(Task.CreateTask(Guid.NewGuid(), "first", "CalculatePi", "New", 1, 2, ""));
                scenario.Tasks.Add(Task.CreateTask(Guid.NewGuid(), "second", "CalculatePi", "New", 3, 4, ""));
                context.AddToScenarios(scenario);
                context.SaveChanges();
            }

            // A fresh container reads what was saved from the store, rather than objects still
            // tracked by the container that saved them.
            using (var context = new GARVAROModelContainer())
            {
                var scenario = context.Scenarios.Single(s => s.Description == description);
                Assert.Equal(2, scenario.Tasks.Count);
                scenario.Tasks.Single(t => t.Description == "first").Status = "Done";
                context.SaveChanges();
                context.DeleteObject(scenario.Tasks.Single(t => t.Description == "second"));
                context.SaveChanges();
                // Setting a null Description must throw at once. This container is disposed
                // without a further save.
                Assert.Throws<ConstraintException>(() => scenario.Description = null);
            }

            using (var context = new GARVAROModelContainer())
            {
                var task = context.Scenarios.Single(s => s.Description == description).Tasks.Single();
                Assert.Equal(new object[] { "first", "Done", 1L, 2L }, new object[] { task.Description, task.Status, task.StartTick, task.EndTick });
            }
        }
    }
}
