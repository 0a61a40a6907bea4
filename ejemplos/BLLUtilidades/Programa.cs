/*
 * Queues names from the command line as Persona rows through two business components that share
 * one LINQ to SQL context over a SQLite file, saves once, then reads the table back through a
 * fresh context and prints each name.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using BLLUtilidades;
using Mono.Data.Sqlite;

namespace EjemploBLL
{
    [Table]
    public class Persona
    {
        [Column(IsPrimaryKey = true)]
        public string Nombre;
    }

    public class BLLPersona : BLLPadre<DataContext>
    {
        public BLLPersona(DataContext contexto) : base(contexto) { }

        public void Agregar(string nombre)
        {
            Contexto.GetTable<Persona>().InsertOnSubmit(new Persona { Nombre = nombre });
        }
    }

    public static class Programa
    {
        /// <summary>
        /// Contexto sobre el archivo SQLite; crea la tabla cuando falta.
        /// </summary>
        private static DataContext Abrir(string archivo)
        {
            SqliteConnection conexion = new SqliteConnection("Data Source=" + archivo);
            conexion.Open();
            // The table and column names match the defaults taken from the Persona class and its
            // field, and the primary key forbids a repeated name.
            new SqliteCommand("CREATE TABLE IF NOT EXISTS Persona (Nombre TEXT PRIMARY KEY)", conexion).ExecuteNonQuery();
            return new DataContext(conexion);
        }

        /// <summary>
        /// Uso: EjemploBLL.exe archivo.db nombre...
        /// </summary>
        public static void Main(string[] args)
        {
            DataContext contexto = Abrir(args[0]);
            BLLPersona[] componentes = { new BLLPersona(contexto), new BLLPersona(contexto) };
            for (int i = 1; i < args.Length; i++)
            {
                // With arguments file, ana, luis: ana goes to component 1 and luis to component 0,
                // both pending in the shared context.
                componentes[i % 2].Agregar(args[i]);
            }
            componentes[0].GuardarCambios();
            foreach (Persona persona in Abrir(args[0]).GetTable<Persona>())
            {
                Console.WriteLine(persona.Nombre);
            }
        }
    }
}
