// Stand-in for the outside host IDE's SDK (environment entities): data stores and generators of
// an environment's target model, as the knowledge base file lists them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Entities;

namespace Jalnora.Genexus.Common.Entities
{
    /// <summary>The generator's view of a target model.</summary>
    public partial class GxModel
    {
        public GxModel(KBModel model) { Model = model; }
        public KBModel Model { get; }
        public string WebTargetFullPath => Model.TargetPath == null ? null : Path.Combine(Model.TargetPath, "web");
    }

    /// <summary>A data store: its name, DBMS and connection properties.</summary>
    public partial class GxDataStore
    {
        public GxDataStore(KBModel model, string name, int dbms)
        {
            Model = model; Name = name; Dbms = dbms;
            Properties = new PropertyManager(this, "DataStore");
        }
        public KBModel Model { get; }
        public string Name { get; set; }
        public int Dbms { get; set; }
        public PropertyManager Properties { get; }
        public DataStoreCategory Category => new DataStoreCategory(Name);
        public override string ToString() => Name;
    }

    /// <summary>The category a data store is listed under: its name.</summary>
    public class DataStoreCategory
    {
        public DataStoreCategory(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>A generator of an environment.</summary>
    public partial class GxGenerator
    {
        public GxGenerator(KBModel model, string name) { Model = model; Name = name; Properties = new PropertyManager(this, "Generator"); }
        public KBModel Model { get; }
        public string Name { get; set; }
        public PropertyManager Properties { get; }

        /// <summary>The generator's definition: the generator itself in this stand-in.</summary>
        public GxGenerator Generator => this;
    }

    /// <summary>The DBMS kinds a data store can use.</summary>
    public enum DbmsType { NONE, SqlServer, Oracle, MySQL, PostgreSQL, DB2UDB, _DB2_AS400_NATIVE, Informix, SQLite }
}

namespace Jalnora.Genexus.Common.ModelParts
{
    public partial class DataStoresPart
    {
        public List<GxDataStore> DataStores { get; } = new List<GxDataStore>();
        public GxDataStore GetDataStore(string name) => DataStores.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public partial class GeneratorsPart
    {
        public List<GxGenerator> Generators { get; } = new List<GxGenerator>();
    }
}
