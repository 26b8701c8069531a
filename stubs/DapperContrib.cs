// Stand-in for Dapper.Contrib (not served by the package registry here): the attributes and the
// async Insert/Get/GetAll/Update/Delete that src/Database/SqliteDB.cs calls, built on Dapper for
// the program's SQLite database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Dapper.Contrib.Extensions
{
    /// <summary>
    /// The table of a class; without it the table is the class name with an "s".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>
    /// The key column, filled by the database on insert; without it a property named Id.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute
    {
    }

    /// <summary>
    /// Write(false) keeps a property out of inserts and updates.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class WriteAttribute : Attribute
    {
        public WriteAttribute(bool write) { Write = write; }
        public bool Write { get; }
    }

    public static class SqlMapperExtensions
    {
        private static string TableName(Type type) =>
            "\"" + (type.GetCustomAttribute<TableAttribute>()?.Name ?? type.Name + "s") + "\"";

        private static PropertyInfo KeyProperty(Type type) =>
            type.GetProperties().FirstOrDefault(p => p.GetCustomAttribute<KeyAttribute>() != null)
            ?? type.GetProperty("Id")
            ?? throw new InvalidOperationException(type.Name + " has no key property");

        private static List<PropertyInfo> WrittenProperties(Type type)
        {
            var key = KeyProperty(type);
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.Name != key.Name
                            && p.GetCustomAttribute<WriteAttribute>()?.Write != false)
                .ToList();
        }

        private static DynamicParameters Values<T>(T entity, IEnumerable<PropertyInfo> properties)
        {
            var parameters = new DynamicParameters();
            foreach (var property in properties)
            {
                parameters.Add(property.Name, property.GetValue(entity));
            }
            return parameters;
        }

        /// <summary>
        /// Inserts the row, sets the key on the entity and returns it.
        /// </summary>
        public static async Task<int> InsertAsync<T>(this IDbConnection connection, T entity) where T : class
        {
            var columns = WrittenProperties(typeof(T));
            var sql = $"INSERT INTO {TableName(typeof(T))} ({string.Join(", ", columns.Select(p => "\"" + p.Name + "\""))}) " +
                      $"VALUES ({string.Join(", ", columns.Select(p => "@" + p.Name))}); SELECT last_insert_rowid();";
            var id = await connection.ExecuteScalarAsync<int>(sql, Values(entity, columns));
            KeyProperty(typeof(T)).SetValue(entity, id);
            return id;
        }

        public static async Task<T> GetAsync<T>(this IDbConnection connection, object id) where T : class
        {
            var sql = $"SELECT * FROM {TableName(typeof(T))} WHERE \"{KeyProperty(typeof(T)).Name}\" = @id";
            return (await connection.QueryAsync<T>(sql, new { id })).FirstOrDefault();
        }

        public static Task<IEnumerable<T>> GetAllAsync<T>(this IDbConnection connection) where T : class
        {
            return connection.QueryAsync<T>($"SELECT * FROM {TableName(typeof(T))}");
        }

        /// <summary>
        /// Updates the row with the entity's key; true when a row was changed.
        /// </summary>
        public static async Task<bool> UpdateAsync<T>(this IDbConnection connection, T entity) where T : class
        {
            var key = KeyProperty(typeof(T));
            var columns = WrittenProperties(typeof(T));
            var sql = $"UPDATE {TableName(typeof(T))} SET {string.Join(", ", columns.Select(p => $"\"{p.Name}\" = @{p.Name}"))} " +
                      $"WHERE \"{key.Name}\" = @{key.Name}";
            return await connection.ExecuteAsync(sql, Values(entity, columns.Append(key))) > 0;
        }

        public static async Task<bool> DeleteAsync<T>(this IDbConnection connection, T entity) where T : class
        {
            var key = KeyProperty(typeof(T));
            var sql = $"DELETE FROM {TableName(typeof(T))} WHERE \"{key.Name}\" = @{key.Name}";
            return await connection.ExecuteAsync(sql, Values(entity, new[] { key })) > 0;
        }
    }
}
