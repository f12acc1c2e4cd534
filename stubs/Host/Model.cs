// Stand-in for the host framework's model: entities, their status and icon, and an in-memory store.
using System.Collections.Generic;
using System.Linq;

namespace CALRIBEX.LANVARO.Model
{
    public abstract class Entity
    {
    }

    public interface IStatusContainer
    {
        EntityStatus GetStatus();
    }

    public interface IIconProvider
    {
        string GetIconName();
    }

    public class EntityStatus
    {
        public enum StatusSeverity
        {
            Success,
            Error,
            Disabled
        }

        public EntityStatus(StatusSeverity severity, string name)
        {
            Severity = severity;
            Name = name;
        }

        public StatusSeverity Severity { get; }
        public string Name { get; }
    }

    public enum Availability
    {
        Always,
        Query
    }

    public enum OrderByMode
    {
        Ascending,
        Descending
    }

    public static class EntityStore
    {
        internal static readonly List<Entity> _entities = new List<Entity>();

        /// <summary>
        /// A snapshot of the stored entities of type T, as a database query hands back its rows.
        /// </summary>
        public static IQueryable<T> Query<T>() where T : Entity
        {
            return _entities.OfType<T>().ToList().AsQueryable();
        }

        public static void SaveEager(Entity entity)
        {
            if (!_entities.Contains(entity))
                _entities.Add(entity);
        }
    }

    public static class EntityHelper
    {
        public static void Delete(Entity entity)
        {
            EntityStore._entities.Remove(entity);
        }
    }
}
