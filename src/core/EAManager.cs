/*
 * Reads and writes a model repository's tables (t_package, t_object, t_objectproperties,
 * t_connector, t_diagram, t_snapshot, t_version, the t_sec tables and others) through
 * DatabaseManager. SQL is built either as concatenated text or as named-parameter statements.
 * Package paths are resolved top-down from a root guid, creating missing packages and copying the
 * parent's lock row onto each new one. Elements are matched by type, stereotype and enabled key
 * fields, then synchronised attribute by attribute and tag by tag. A package snapshot is rendered
 * to XML by XmlManager, zipped and stored as a linked t_snapshot and t_version pair. The DTO
 * readers map one table row each into transfer objects, and the caller owns the connection, which
 * only GeneratePackageSnapshot closes.
 */
using PrileVan.model;
using PrileVan.model.dto;
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Data;

namespace PrileVan.core
{
    /// <summary>
    /// Holds no state besides its three collaborators. Each database method receives the
    /// IDbConnection to use, so one instance can serve several connections. On the normal path,
    /// every reader a method opens is closed before that method returns.
    /// </summary>
    class EAManager {

        /// <summary>
        /// Copied from the configuration at construction. Error paths log through this field while
        /// most other calls go through cm.logger; both are the same object unless the
        /// configuration's logger is replaced afterwards.
        /// </summary>
        private readonly Logger logger;
        /// <summary>
        /// Not readonly because MakeBinContent passes it by ref to XmlManager, and C# does not
        /// allow a readonly field to be passed by ref outside a constructor. Whatever XmlManager
        /// assigns through that ref replaces the configuration seen by every later call on this
        /// instance.
        /// </summary>
        private ConfigManager cm;
        /// <summary>
        /// Executes every query and statement in this class. Its ExecuteQuery and
        /// ExecuteQueryWithParams return a reader that the calling method is responsible for
        /// closing.
        /// </summary>
        private readonly DatabaseManager dbm;
        /// <summary>
        /// config arrives by ref, but only the reference it holds at this moment is copied into cm.
        /// Reassigning the caller's variable afterwards does not change what this instance uses.
        /// </summary>
        public EAManager(ref ConfigManager config, DatabaseManager dbm)
        {
            this.logger = config.logger;
            this.cm = config;
            this.dbm = dbm;
        }

        /// <summary>
        /// Resolves a package path below the package whose guid is PackageGuid, creating any
        /// missing levels, and returns the deepest package. Returns null when the root guid matches
        /// no t_package row. Returns the root itself for a null or all-empty path. Any other
        /// failure is logged and rethrown. Example: Path ["A", "", "B"] becomes ["A", "B"]; then A
        /// is found or created under the root, and B under A.
        /// </summary>
        public EAPackage GetPackageByRootAndPath(String PackageGuid, List<String> Path, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "GetPackageByRootAndPath", 0);

            try
            {
                //Obtiene el paquete al cual se le esta consultando la subestructura.
                EAPackage package = GetEAPackageByGuid(PackageGuid, connection);

                //Si no existe el paquete principal se debería retornar null.
                if (package == null)
                {
                    cm.logger.log("ERROR", "GetPackageByRootAndPath: The Package does not exist ", 0);
                    return null;
                }

                // All on an empty list returns true, so an empty Path also ends here and yields
                // the root without touching any child package.
                if (Path == null || Path.All(string.IsNullOrEmpty))
                {
                    cm.logger.log("INFO", "GetPackageByRootAndPath - there is not path. the element will be created in the Main package with guid : " + package.ea_guid, 0);
                    return package;
                }

                //Se eliminan todos lo nodos vacios
                if (Path.Contains(null) || Path.Contains(""))
                {
                    // Null and empty segments are dropped rather than matched. A new list is built
                    // and assigned to the parameter, so the caller's own list keeps its empty
                    // entries.
                    List<string> auxList = new List<string>();
                    foreach (string path in Path)
                    {
                        if (path != null && !path.Equals(""))
                        {
                            auxList.Add(path);
                        }
                    }
                    Path = auxList;
                }

                // From here on Path holds at least one non-empty segment, which the recursive
                // overload relies on when it reads Path[0] on its first call.
                cm.logger.log("INFO", "GetPackageByRootAndPath - package found. Package-guid is: " + package.ea_guid, 0);
                //Se busca el paquete en la estructura del componente.
                EAPackage resultPackage = GetPackageByRootAndPath(package, Path, 0, connection);

                return resultPackage;

            }
            catch (Exception ex)
            {
                logger.log("ERROR", "EA.Package GetPackageByRootAndPath(string PackageGuid, List<string> Path): " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                throw ex;
            }
        }


        /// <summary>
        /// Handles one level of the path, where index selects the segment to look for among
        /// package's direct children. A match on the last segment is returned, and a match on an
        /// earlier segment descends with index + 1. When nothing matches, the segment is created as
        /// a new child, the parent's lock is copied onto it, and the search continues from the new
        /// package. Every missing level below the first gap is therefore created as well. Recursion
        /// depth equals the number of segments.
        /// </summary>
        private EAPackage GetPackageByRootAndPath(EAPackage package, List<String> Path, int index, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start GetPackageByRootAndPath-2", 0);

            try
            {
                //Se obtienen los paquetes hijos del paquete pasado por parametro.
                List<EAPackage> chidrenPackages = GetChildrenPackagesFromEAPackage(connection, package.Package_ID);

                //Se recorren los paquetes hijos
                for (int i = 0; i < chidrenPackages.Count; i++)
                {
                    // Only the first child whose Name is exactly equal is used; string.Equals is
                    // ordinal and case-sensitive, so "Model" and "model" are different packages.
                    // The child query has no ORDER BY, so among siblings with the same name the
                    // database's row order decides which one is taken.
                    EAPackage childrenPackage = chidrenPackages[i];
                    //Si el nombre es el mismo al buscado, se busco en 2 condicionales.
                    if (childrenPackage.Name.Equals(Path[index]))
                    {
                        //Si es el ultimo del path, se esta buscando el target package y se retorna
                        if (index == Path.Count - 1)
                        {
                            cm.logger.log("DEBUG", "GetPackageByRootAndPath-2-return1-Package-Name: " + Path[index], 0);
                            return childrenPackage;
                        }
                        else
                        {
                            //Si no es el ultimo todavia, se obtiene la lista de paquetes hijos del paquete encontrado y se hace la busqueda nuevamente en los hijos.
                            cm.logger.log("DEBUG", "GetPackageByRootAndPath-2-return1-Package-Name: " + Path[index], 0);
                            // Both branches return on the first match. The creation code below
                            // therefore runs only when no child of package carries the name
                            // Path[index].
                            return GetPackageByRootAndPath(childrenPackage, Path, index + 1, connection);
                        }
                    }
                }

                // Reached only when no child matched. Example: the root has children A and C, and
                // Path is ["B", "X"]. Neither child is "B", so B is inserted under the root and
                // given the root's lock. The call then recurses with B as the parent for "X". B is
                // new and has no children, so X is created under it as well.
                cm.logger.log("INFO", "Creating new Package: " + Path[index], 0);
                //Se llega a esta parte si no se encontro ningun paquete hijo con el nombre indicado, por lo tanto se crea el paquete pero tambien se debe heredar valores de la carpeta padre.
                EAPackage newEAPackage = MakeEAPackageNestedPackage(package, Path[index], connection);

                //Se obtienen los locks del paquete padre para atarlos al nuevo paquete.
                Dictionary<string, string> locksParent = GetParentLocks(connection, package.ea_guid);

                //Los locks se pasan al paquete nuevo.
                MakeChildrenLocks(connection, locksParent, newEAPackage.ea_guid);

                //Una vez creado, si es el ultimo sub-paquete del path, se retorna
                if (index == Path.Count - 1)
                {
                    // The returned package carries only Package_ID, Name and ea_guid as filled in
                    // by MakeEAPackageNestedPackage; Notes stays unset on newly created packages.
                    cm.logger.log("DEBUG", "GetPackageByRootAndPath-2-Find: " + newEAPackage.Name + ", GUID: " + newEAPackage.ea_guid, 0);
                    return newEAPackage;
                }
                else
                {
                    //Si no es el ultimo, se vuelve a realizar el proceso llamando a la misma funcion pero enviando el nuevo paquete padre.
                    cm.logger.log("DEBUG", "GetPackageByRootAndPath-2-Recursive: " + newEAPackage.Name + ", GUID: " + newEAPackage.ea_guid, 0);
                    // newEAPackage.Package_ID is the t_package id read back after insertion.
                    // GetChildrenPackagesFromEAPackage filters Parent_ID by this id on the next
                    // level, so a wrong id here would make every deeper level be created again.
                    return GetPackageByRootAndPath(newEAPackage, Path, index + 1, connection);
                }
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "GetPackageByRootAndPath2-excption: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                throw ex;
            }
        }

        /// <summary>
        /// Lists the direct children of packageID by Parent_ID, mapping id, name, notes and guid,
        /// and returns an empty list when there are none. A failure while reading is logged and
        /// replaced by a bare Exception, so the original message and type reach only the log.
        /// </summary>
        private List<EAPackage> GetChildrenPackagesFromEAPackage(IDbConnection connection, int packageID)
        {
            cm.logger.log("DEBUG", " Start GetChildrenPackagesFromEAPackage", 0);

            //Declaracion de la lista
            List<EAPackage> eaPackages = new List<EAPackage>();

            // packageID is an int, so the text placed inside the quoted comparison is always a
            // plain decimal number.
            String query = "SELECT tp.Package_ID packageID, tp.Name name, tp.Notes notes, tp.ea_guid eaGuid " +
                " FROM t_package tp " +
                " WHERE Parent_ID = '" + packageID.ToString() + "'";

            // ExecuteQuery runs before the try block. A failure while executing the query
            // therefore reaches the caller unchanged, while failures during reading are logged and
            // rethrown as a bare Exception.
            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        EAPackage eaPackage = new EAPackage
                        {
                            Package_ID = System.Convert.ToInt32(dr["packageID"]),
                            Name = dr["name"] as string,
                            Notes = dr["notes"] as string,
                            ea_guid = dr["eaGuid"] as string
                        };
                        eaPackages.Add(eaPackage);
                    }
                }

                dr.Close();
                cm.logger.log("DEBUG", "GetChildrenPackagesFromEAPackage: close datareader", 0);
                return eaPackages;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetChildrenPackagesFromEAPackage: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                throw new Exception();
            }
        }

        /// <summary>
        /// Writes one t_seclocks row for childGuid carrying the parent's UserID and/or GroupID,
        /// with EntityType 'Element' and the current local time. Expects the dictionary shape
        /// GetParentLocks builds: both keys present, with an empty string meaning no value.
        /// Example: userID "" and groupID "G" produce
        /// VALUES(null,'G','Element','{guid}','&lt;timestamp&gt;'). When both are empty, no row is
        /// written.
        /// </summary>
        private void MakeChildrenLocks(IDbConnection connection, Dictionary<String, String> parentLocks, String childGuid)
        {
            cm.logger.log("DEBUG", "Start MakeChildrenLocks", 0);

            try
            {
                // Either id on its own is enough to create the lock row. An empty id is written as
                // the SQL keyword null rather than as an empty quoted string.
                if (!String.IsNullOrEmpty(parentLocks["userID"]) || !String.IsNullOrEmpty(parentLocks["groupID"]))
                {
                    // The timestamp uses local time with a four-digit year and 24-hour clock,
                    // written as quoted text into the Timestamp column.
                    String timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    String insertQuery = "INSERT INTO t_seclocks(UserID,GroupID,EntityType,EntityID,Timestamp) " +
                        "VALUES(" + (string.IsNullOrEmpty(parentLocks["userID"]) ? "null" : "'" + parentLocks["userID"] + "'") + "," +
                        (string.IsNullOrEmpty(parentLocks["groupID"]) ? "null" : "'" + parentLocks["groupID"] + "'") + "," +
                        "'Element', " +
                        "'" + childGuid + "', " +
                        "'" + timestamp + "')";

                    dbm.ExecuteNonQueryMethods(connection, insertQuery);

                    cm.logger.log("INFO", "MakeChildrenLocks: the locks have been inherited to package with guid: " + childGuid, 0);
                }
                else
                {
                    cm.logger.log("INFO", "MakeChildrenLocks: There are not locks inherited to package with guid: " + childGuid, 0);
                }
            }
            catch (Exception ex)
            {

                logger.log("ERROR", "MakeChildrenLocks-excption: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                throw ex;
            }

        }

        /// <summary>
        /// Reads the lock rows of packageGuid from t_seclocks and returns a two-key dictionary,
        /// userID and groupID. Both start as empty strings, and each row read overwrites them. With
        /// several rows the last one returned wins; with none both stay empty.
        /// GetValue(...).ToString() turns a database null into an empty string, which
        /// MakeChildrenLocks treats as no value.
        /// </summary>
        private Dictionary<String, String> GetParentLocks(IDbConnection connection, String packageGuid)
        {
            cm.logger.log("DEBUG", "Start GetParentLocks", 0);

            String userID = "";
            String groupID = "";

            Dictionary<String, String> locks = new Dictionary<string, string>();

            String query = "SELECT sl.userID userID, sl.GroupID groupID " +
                "FROM t_seclocks sl " +
                "WHERE sl.EntityID = '" + packageGuid + "'";


            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        userID = dr.GetValue(dr.GetOrdinal("userID")).ToString();
                        groupID = dr.GetValue(dr.GetOrdinal("groupID")).ToString();
                    }
                }

                // Both keys are added even when no row was found, so MakeChildrenLocks can index
                // them without checking for their presence.
                locks.Add("userID", userID);
                locks.Add("groupID", groupID);

                dr.Close();
                cm.logger.log("INFO", "GetParentLocks: the values found for package guid: " + packageGuid + " are -> userID: " + userID + " and groupID: " + groupID, 0);
                cm.logger.log("DEBUG", "GetParentLocks: close datareader", 0);
                return locks;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetParentLocks: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                throw new Exception();
            }
        }


        /// <summary>
        /// Creates a package as two rows. First comes a t_package row under package.Package_ID.
        /// Then comes a t_object row of Object_Type 'Package' in the parent package, whose PDATA1
        /// holds the new package's id. Both rows share one generated guid. The t_package id must be
        /// read back between the two inserts because the object row refers to it. Created and
        /// modified dates are the same local DateTime value.
        /// </summary>
        private EAPackage MakeEAPackageNestedPackage(EAPackage package, String namePath, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start MakeEAPackageNestedPackage", 0);

            //1) Registrar nuevo elemento de tipo package en la tabla t_package.
            //1.1) Generación de la query
            String guidNewEAObjectID = "{" + System.Guid.NewGuid().ToString("D").ToUpper() + "}";
            DateTime now = DateTime.Now;

            string queryTPackage = @"
INSERT INTO t_package (ea_guid, Name, Parent_ID, Version, CreatedDate, ModifiedDate)
VALUES (@ea_guid, @Name, @Parent_ID, @Version, @CreatedDate, @ModifiedDate)";

            var paramsPackage = new Dictionary<string, object>
            {
                { "@ea_guid",         guidNewEAObjectID },
                { "@Name",            namePath },
                { "@Parent_ID",       package.Package_ID },
                { "@Version",         "1.0" },
                { "@CreatedDate",     now },
                { "@ModifiedDate",    now }
            };

            // Must run before GetPackageIdFromEAGuid, which finds the new row only by the guid
            // generated just above.
            dbm.ExecuteNonQueryWithParams(connection, queryTPackage, paramsPackage);

            //Se obtiene el Id del paquete creado para ser colocado en la tabla t_object.
            int objectID = GetPackageIdFromEAGuid(guidNewEAObjectID, connection);

            //2.1) Generar query para el insert en la tabla t_object.
            string queryObject = @"
INSERT INTO t_object(
  Object_Type, Name, Author, Version, Package_ID, Complexity,
  Backcolor, BorderWidth, Fontcolor, Bordercolor,
  CreatedDate, ModifiedDate, Status, Abstract, PDATA1,
  GenType, Phase, Scope, Classifier, ea_guid, ParentID
) VALUES (
  @Object_Type, @Name, @Author, @Version, @Package_ID, @Complexity,
  @Backcolor, @BorderWidth, @Fontcolor, @Bordercolor,
  @CreatedDate, @ModifiedDate, @Status, @Abstract, @PDATA1,
  @GenType, @Phase, @Scope, @Classifier, @ea_guid, @ParentID
)";

            // Fixed defaults for the package's element row. PDATA1 = objectID links this object
            // row to its t_package row, and ParentID is set to 0, the same value
            // MoveElementToPackage writes.
            var paramsObject = new Dictionary<string, object>
            {
                { "@Object_Type",   "Package" },
                { "@Name",          namePath },
                { "@Author",        "PrileVan" },
                { "@Version",       "1.0" },
                { "@Package_ID",    package.Package_ID },
                { "@Complexity",    "1" },
                { "@Backcolor",     -1 },
                { "@BorderWidth",   -1 },
                { "@Fontcolor",     -1 },
                { "@Bordercolor",   -1 },
                { "@CreatedDate",   now },
                { "@ModifiedDate",  now },
                { "@Status",        "Proposed" },
                { "@Abstract",      "0" },
                { "@PDATA1",        objectID },
                { "@GenType",       "Java" },
                { "@Phase",         "1.0" },
                { "@Scope",         "Public" },
                { "@Classifier",     0 },
                { "@ea_guid",       guidNewEAObjectID },
                { "@ParentID",      0 }
            };

            dbm.ExecuteNonQueryWithParams(connection, queryObject, paramsObject);

            // Package_ID here is the t_package id, not the Object_ID of the t_object row inserted
            // just before, which is never read back.
            return new EAPackage
            {
                Package_ID = objectID,
                Name = namePath,
                ea_guid = guidNewEAObjectID
            };
        }

        /// <summary>
        /// Returns the t_package Package_ID whose ea_guid equals eaGuid, reading the first column
        /// as Int32. Returns 0 when no row matches; when several rows match, the last one read
        /// wins. Failures while reading are logged and replaced by a bare Exception.
        /// </summary>
        private int GetPackageIdFromEAGuid(String eaGuid, IDbConnection connection)
        {
            cm.logger.log("DEBUG", " Start GetPackageIdFromEAGuid", 0);

            int iD = 0;

            String query = "SELECT tp.Package_ID packageID FROM t_package tp WHERE tp.ea_guid = @eaGuid";
            var parameters = new Dictionary<string, object>
            {
                { "@eaGuid", eaGuid }
            };

            IDataReader dr = dbm.ExecuteQueryWithParams(connection, query, parameters);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        iD = dr.GetInt32(0);
                    }
                }
                dr.Close();
                cm.logger.log("INFO", "GetPackageIdFromEAGuid: The PackageId was obtained successfully", 0);
                cm.logger.log("DEBUG", "GetPackageIdFromEAGuid: close datareader", 0);
                return iD;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetPackageIdFromEAGuid: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                throw new Exception();
            }
        }

        /// <summary>
        /// Loads a package by guid with SELECT * and maps its id, name, notes and guid. A missing
        /// row leaves ea_guid null, which becomes a null return. Any exception also gives a null
        /// return after being logged, so callers cannot tell a missing package from a failed
        /// lookup.
        /// </summary>
        private EAPackage GetEAPackageByGuid(String guid, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start GetEAPackageByGuid", 0);

            try
            {
                EAPackage package = new EAPackage();

                String query = "SELECT * FROM t_package WHERE ea_guid = @guid";
                var parameters = new Dictionary<string, object>
                {
                    { "@guid", guid }
                };

                IDataReader dr = dbm.ExecuteQueryWithParams(connection, query, parameters);

                if (dr != null)
                {
                    while (dr.Read())
                    {
                        package.Package_ID = System.Convert.ToInt32(dr["Package_ID"]);
                        package.Name = dr["Name"] as string;
                        package.Notes = dr["Notes"] as string;
                        package.ea_guid = dr["ea_guid"] as string;
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetEAPackageByGuid: Close datareader", 0);
                // ea_guid serves as the found marker because it is assigned only inside the read
                // loop. A package that was not found keeps the default null.
                return package.ea_guid != null ? package : null;
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "GetEAPackageByGuid-Exception creating the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        /// <summary>
        /// Splits a "profile::stereotype" value into a three-slot array whose index 2 holds the
        /// stereotype. A value without "::" goes into slot 2 with slots 0 and 1 left null. Null or
        /// empty input returns three nulls.
        /// </summary>
        public string[] GetProfileAndStereotype(string profileStereotype)
        {

            string[] profileStereotypeSplitted = new string[3];

            if (!String.IsNullOrEmpty(profileStereotype))
            {
                if (profileStereotype.Contains("::"))
                {
                    // Split(':') treats every colon as a separator, so the doubled colon leaves an
                    // empty middle item. "P::S" gives ["P", "", "S"], and slot 2 is "S". "A::B::C"
                    // gives five items, and slot 2 is "B". "a:b::c" gives ["a", "b", "", "c"], and
                    // slot 2 is empty.
                    profileStereotypeSplitted = profileStereotype.Split(':');
                }
                else
                {
                    // A single colon, as in "a:b", does not contain "::", so the whole text lands
                    // in slot 2 unchanged.
                    profileStereotypeSplitted[2] = profileStereotype;
                }
            }

            return profileStereotypeSplitted;
        }

    
        /// <summary>
        /// Finds t_object rows that match modelElement by Object_Type, stereotype and whichever
        /// keys are switched on: Name, Alias and the tags listed in TagValuesKey. Builds one SELECT
        /// of ea_guid that joins a separate alias of t_objectproperties for each key tag, then
        /// loads each hit through GetElement. Returns an empty list when no key is enabled.
        /// Exceptions raised while building or running the query are only logged.
        /// </summary>
        public List<EAElement> GetElementByIntegrationData(Element modelElement, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "GetElementByIntegrationData start", 0);
            string objectType = modelElement.Type;
            string stereotypeProifleNameComplete = modelElement.Stereotype;
            string name = modelElement.Name;
            string alisas = modelElement.Alias;

            bool aliasIsKey = modelElement.AliasIsKey;
            bool nameIsKey = modelElement.NameIsKey;
            List<String> tagValuesKey = modelElement.TagValuesKey;
            List<TagValue> tagValuesComplete = modelElement.TagValues;

            List<String> tagValuesKeyOperator = modelElement.TagValuesKeyOperator;
            string aliasKeyOperator = modelElement.AliasKeyOperator;
            string nameKeyOperator = modelElement.NameKeyOperator;
            // Name and Alias comparisons default to "=". A supplied operator such as "like" is
            // placed verbatim between the column and the quoted value.
            if (aliasKeyOperator == null || aliasKeyOperator.Length == 0)
            {
                aliasKeyOperator = "=";
            }
            if (nameKeyOperator == null || nameKeyOperator.Length == 0)
            {
                nameKeyOperator = "=";
            }

            //**Implementación de la lista que retornará satisfactoriamente la operación
            List<EAElement> list = new List<EAElement>();

            // Only slot 2 of the split is used, so the profile part never reaches the query; a
            // null stereotype becomes an IS NULL test below. The search itself requires at least
            // one key, because a query on type and stereotype alone would return every element of
            // that kind.
            try
            {
                //**********Validaciones Antes de insertar
                //1) Obtencion del perfil comletamente. Esto es necesario debido que en EA, c# espera los nombres de profile y stereotype por separados.
                string stereotype = GetProfileAndStereotype(stereotypeProifleNameComplete)[2];

                //2) Creación de la query SELECT que buscará CON las siguientes condiciones. "Solo si los campos ObjectType,Stereotype y al menos un Name, Alias y TagValue#_Key coinciden"
                if (nameIsKey || aliasIsKey || tagValuesKey.Count > 0)
                {
                    //Variabes que se utilizarán en donde i corresponde al número del tag value + 1.
                    int i = 1;
                    // strInnerJoin collects the extra FROM entries. strWhereJoinConditionTagTable
                    // ties aliases tv2 to tvN to t_object, and strWhereConditionTagTable holds
                    // each alias's Property, Value and Notes test. tv1's join condition is written
                    // into the base WHERE clause after the loop.
                    string strInnerJoin = "";
                    string strWhereConditionTagTable = "";
                    string strWhereJoinConditionTagTable = "";

                    string strWhereTagValueFinalList = "";
                    //Query en donde el ObjectType y el Stereotype viene de "ModelElement" y siempre se deberá comparar con estos dos valores.

                    string query = "SELECT t_object.ea_guid FROM t_object";
                    //Si viene más de un tag value key se implementa una query personalizada 
                    if (tagValuesKey.Count > 0)
                    {
                        cm.logger.log("DEBUG", "GetElementByIntegrationData: there are:" + tagValuesKey.Count.ToString() + " tags values key", 0);

                        // Walks the full tag list in order while i points one past the key
                        // currently awaited. Keys are therefore matched in TagValuesKey order, and
                        // each must appear in TagValues in that same relative order. Example: keys
                        // ["A", "C"] and tags [A, B, C]. A becomes tv1. B is skipped because the
                        // awaited key is "C". C becomes tv2, adding AND t_object.Object_ID =
                        // tv2.Object_ID.
                        for (int tv = 0; tv < tagValuesComplete.Count; tv++)
                        {

                            // Tag, value and notes are quote-escaped before use. Escape returns
                            // null for null, and the null checks below rely on that to choose
                            // which column is compared.
                            String tagWithPropertyTableEncoded = this.Escape(tagValuesComplete[tv].Tag);
                            String valueTagWithPropertyTableEncoded = this.Escape(tagValuesComplete[tv].Value);
                            String notesTagWithPropertyTableEncoded = this.Escape(tagValuesComplete[tv].Notes);

                            // Compares the raw tag name, not the escaped copy, with the awaited
                            // key. Because of the capped increment below, i stays between 1 and
                            // tagValuesKey.Count.
                            if (tagValuesComplete[tv].Tag == tagValuesKey[i - 1] && i != tagValuesKey.Count + 1)
                            {
                                String tagValueKeyOperator = "=";
                                cm.logger.log("DEBUG", "GetElementByIntegrationData : ObjectType:" + objectType + " Stereotype:" + stereotype + ", TagValues: {" + tagWithPropertyTableEncoded + ":" + valueTagWithPropertyTableEncoded + "}", 0);
                                // Operators are read by key position, so TagValuesKeyOperator runs
                                // parallel to TagValuesKey. A null or empty entry falls back to
                                // "=". When the operator list is non-empty, it must have an entry
                                // for every matched key position, or the index read throws.
                                if (tagValuesKeyOperator != null && tagValuesKeyOperator.Count > 0)
                                {
                                    tagValueKeyOperator = tagValuesKeyOperator[i - 1];
                                    if (tagValueKeyOperator == null || tagValueKeyOperator.Equals(""))
                                    {
                                        tagValueKeyOperator = "=";
                                    }
                                }

                                // Each key tag adds its own alias because one t_objectproperties
                                // row holds one property. N required tags therefore need N joined
                                // copies of the table, each filtered to a different property.
                                strInnerJoin = strInnerJoin + ", t_objectproperties tv" + i.ToString();

                                // tv1 is left out here because its join condition becomes the
                                // first term of the WHERE clause built after the loop.
                                if (i > 1)
                                {
                                    strWhereJoinConditionTagTable = strWhereJoinConditionTagTable + " AND t_object.Object_ID = tv" + i.ToString() + ".Object_ID";
                                }

                                // Chooses the test by what the tag carries. With both value and
                                // notes null, the property must exist with Value and Notes null.
                                // With notes only, Notes is compared using the chosen operator.
                                // With a value only, Value is compared.
                                if (valueTagWithPropertyTableEncoded == null && notesTagWithPropertyTableEncoded == null)
                                {
                                    strWhereConditionTagTable = strWhereConditionTagTable + " AND tv" + i.ToString() + ".Property = '" + tagWithPropertyTableEncoded + "' AND tv" + i.ToString() + ".Value is null AND tv" + i.ToString() + ".Notes IS NULL";
                                }
                                else if (valueTagWithPropertyTableEncoded == null && notesTagWithPropertyTableEncoded != null)
                                {
                                    strWhereConditionTagTable = strWhereConditionTagTable + " AND tv" + i.ToString() + ".Property = '" + tagWithPropertyTableEncoded + "' AND tv" + i.ToString() + ".Notes " + tagValueKeyOperator + " '" + notesTagWithPropertyTableEncoded + "'";
                                }
                                else if (valueTagWithPropertyTableEncoded != null && notesTagWithPropertyTableEncoded == null)
                                {
                                    strWhereConditionTagTable = strWhereConditionTagTable + " AND tv" + i.ToString() + ".Property = '" + tagWithPropertyTableEncoded + "' AND tv" + i.ToString() + ".Value " + tagValueKeyOperator + " '" + valueTagWithPropertyTableEncoded + "'";
                                }
                                strWhereTagValueFinalList = strWhereTagValueFinalList + "TagName: " + tagWithPropertyTableEncoded + " and TagValue: " + valueTagWithPropertyTableEncoded + " ";

                                // The increment stops at the key count, so i - 1 remains a valid
                                // index into tagValuesKey and tagValuesKeyOperator.
                                if (i < tagValuesKey.Count)
                                {
                                    i++;
                                }
                            }
                        }
                        //Construcción  del query correspondiente a la búsqueda de los elementos con sus Tags Keys.
                        query = query + strInnerJoin + " WHERE t_object.Object_ID = tv1.Object_ID" + strWhereJoinConditionTagTable + strWhereConditionTagTable + " AND t_object.Object_Type = '" + this.Escape(objectType) + "'";
                        //Se evalua si el Stereotype del elemento Model Viene vacio para agregarlo en el WHERE.
                        query = query + " AND t_object.Stereotype " + (stereotype == null ? "IS NULL" : "like '" + this.Escape(stereotype) + "' ");
                        // With keys ["A", "C"], type Class and stereotype S, the query so far
                        // reads: SELECT t_object.ea_guid FROM t_object, t_objectproperties tv1,
                        // t_objectproperties tv2 WHERE t_object.Object_ID = tv1.Object_ID AND
                        // t_object.Object_ID = tv2.Object_ID, then the tv1 and tv2 property tests,
                        // then AND t_object.Object_Type = 'Class' AND t_object.Stereotype like
                        // 'S'.
                        cm.logger.log("INFO", "GetElementByIntegrationData with: ObjectType:" + objectType + ", Stereotype: " + stereotype + " have Tag values", 0);
                    }  //Si no contiene más elementos que el objectType y el Stereotype.
                    else
                    {

                        // Without key tags only t_object is read, filtered by type and stereotype.
                        // The name and alias conditions are appended after either branch.
                        query = "SELECT t_object.ea_guid FROM t_object WHERE t_object.Object_Type = '" + this.Escape(objectType) + "'" +
                            "AND t_object.Stereotype " + (stereotype == null ? "IS NULL" : "like '" + this.Escape(stereotype) + "' ");
                        cm.logger.log("INFO", "GetElementByIntegrationData with: ObjectType:" + objectType + ", Stereotype: " + stereotype + " Without Tag values", 0);
                    }

                    //Se evalua si el flag de NameIsKey esta activo.
                    if (nameIsKey)
                    {
                        cm.logger.log("DEBUG", "GetElementByIntegrationData: NameIsKey is true", 0);
                        // The operator sits between the column and the quoted value.
                        // nameKeyOperator "like" with name "Order%" produces AND t_object.Name
                        // like 'Order%'.
                        string strWhereConditionNameTable = " AND t_object.Name " + nameKeyOperator + " '" + this.Escape(name) + "'";
                        query = query + strWhereConditionNameTable;
                    }

                    //Se evalua si el flag de aliasIsKey esta activo.
                    if (aliasIsKey)
                    {
                        cm.logger.log("DEBUG", "GetElementByIntegrationData: AlisIsKey is true", 0);
                        // Alias is matched the same way with its own operator. When both flags are
                        // set, both conditions apply and each narrows the result.
                        string strWhereConditionAliasTable = " AND t_object.Alias " + aliasKeyOperator + " '" + this.Escape(alisas) + "'";
                        query = query + strWhereConditionAliasTable;
                    }

                    cm.logger.log("DEBUG", "GetElementByIntegrationData-SELECT(Query): " + query, 0);
                    //Se ejecuta la query para obtener lo elementos y se llenan en la lista que será retornada.
                    list = GetElement(query, connection);
                }
                else
                {
                    // No enabled key means any element of this type and stereotype would match, so
                    // no query runs and the empty list is returned.
                    cm.logger.log("ERROR", "GetElementByIntegrationData: there are not tag values, alias Is key or name Is Key.Element not created", 0);
                }

            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetElementByIntegrationData: Can't match elements in model according to setup rules " + ex, 0);
            }
            cm.logger.log("INFO", "GetElementByIntegrationData: " + (list.Count > 0 ? "Elements found" : "No element found"), 0);
            return list;
        }

        /// <summary>
        /// Runs a query whose columns are element guids, then loads each guid with
        /// GetEAElementByGuid, including its tag values, using one further query per element. The
        /// guid list is read completely and its reader closed before any element query runs on the
        /// same connection. Returns null instead of a list when anything throws.
        /// </summary>
        private List<EAElement> GetElement(String query, IDbConnection connection)
        {
            cm.logger.log("DEBUG", " Start GetElement", 0);

            List<EAElement> list = new List<EAElement>();

            try
            {

                //Se obtienen los ID de los elementos y se llena una lista
                List<string> listaIDElement = MakeListFromDrForGetElement(query, connection);

                cm.logger.log("DEBUG", "GetElement: close datareader", 0);

                //Con la lista de los ID se recorre y se utiliza la funcion GetEAElementByID para llenar el elemento. Para posteriormente llenarlo en una lista con todos los elementos.
                foreach (String guidElement in listaIDElement)
                {
                    // GetEAElementByGuid returns null for a guid it cannot load. That null is
                    // added to the list as is, so callers iterating the result can meet null
                    // entries.
                    EAElement element = GetEAElementByGuid(guidElement, connection);
                    list.Add(element);
                }

                cm.logger.log("INFO", "EAManger.GetElement: " + list.Count + " elements found.", 0);
                return list;

            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "EAManger.GetElement.Exception: " + e, 0);
                return null;
            }
        }

        /// <summary>
        /// Loads one t_object row by guid through MakeDictForElementByGuid, copies its columns into
        /// an EAElement and attaches all of its t_objectproperties rows as TagValues. Database
        /// nulls arrive as empty strings. A missing row leaves the dictionary empty, so
        /// data["objectID"] throws KeyNotFoundException and the catch returns null, as it does for
        /// any other failure.
        /// </summary>
        public EAElement GetEAElementByGuid(String guid, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start GetEAElementByGuid", 0);

            try
            {
                EAElement element = new EAElement();

                String query = @"
SELECT
       o.Object_ID    AS objectID,
       o.Name         AS name,
       o.Object_Type  AS objectType,
       o.Stereotype   AS stereotype,
       o.Note         AS notes,
       o.Alias        AS alias,
       o.Version      AS version,
       o.Status       AS status,
       o.Phase        AS phase,
       o.Author       AS author,
       o.Package_ID   AS packageID
FROM t_object o
WHERE o.ea_guid = @guid";

                var parameters = new Dictionary<string, object>
                {
                    { "@guid", guid }
                };

                Dictionary<String, String> data = MakeDictForElementByGuid(connection, query, parameters);

                if (data != null)
                {
                    // int.Parse needs the numeric text that ToString produced for the id columns.
                    // An empty string from a null PackageID would throw, ending in the null
                    // return.
                    element.ObjectID = int.Parse(data["objectID"]);
                    element.Name = data["name"];
                    element.ObjectType = data["objectType"];
                    element.Stereotype = data["stereotype"];
                    element.Notes = data["notes"];
                    element.Alias = data["alias"];
                    element.Version = data["version"];
                    element.Status = data["status"];
                    element.Phase = data["phase"];
                    element.Author = data["author"];
                    element.PackageID = int.Parse(data["packageID"]);
                    element.ea_guid = guid;
                    // Tag values are read with the object id as text after the element's reader
                    // has been closed, so the same connection can be reused.
                    List<TagValue> tagValues = GetTagValuesListFromObjectID(data["objectID"], connection);
                    element.TagValues = tagValues;

                    return element;
                }
                else
                {
                    logger.log("ERROR", "GetEAElementByGuid SELECT element  query is Null", 0);
                    return null;
                }

            }
            catch (Exception ex)
            {
                logger.log("ERROR", "GetEAElementByGuid-Exception creating the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }

        }

        /// <summary>
        /// Counterpart of GetEAElementByGuid keyed by Object_ID: the guid is read from the row and
        /// ObjectID is taken from the argument. A missing row and any failure both end in a null
        /// return, through the same KeyNotFoundException path for the empty dictionary.
        /// </summary>
        public EAElement GetEAElementByObjectId(int objectID, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start GetEAElementByObjectId", 0);

            try
            {
                EAElement element = new EAElement();

                String query = "SELECT o.ea_guid guid, o.Name name, o.Object_Type objectType, o.Stereotype stereotype, o.Note notes " +
                    ",o.Alias alias, o.Version version, o.Status status , o.Phase phase, " +
                    "o.Author author,o.Package_ID packageID " +
                    "FROM t_object o WHERE o.Object_ID = " + objectID.ToString();

                Dictionary<String, String> data = MakeDictForElementByObjID(connection, query);

                if (data != null)
                {
                    element.ObjectID = objectID;
                    element.Name = data["name"];
                    element.ObjectType = data["objectType"];
                    element.Stereotype = data["stereotype"];
                    element.Notes = data["notes"];
                    element.Alias = data["alias"];
                    element.Version = data["version"];
                    element.Status = data["status"];
                    element.Phase = data["phase"];
                    element.Author = data["author"];
                    // PackageID arrives as text from the dictionary; an empty string from a null
                    // column makes int.Parse throw, and the catch then returns null for the whole
                    // element.
                    element.PackageID = int.Parse(data["packageID"]);
                    element.ea_guid = data["guid"];

                    List<TagValue> tagValues = GetTagValuesListFromObjectID(objectID.ToString(), connection);
                    element.TagValues = tagValues;

                    return element;
                }
                else
                {
                    logger.log("ERROR", "GetEAElementByObjectId SELECT element  query is Null", 0);
                    return null;
                }

            }
            catch (Exception ex)
            {
                logger.log("ERROR", "GetEAElementByObjectId-Exception creating the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }

        }
        /// <summary>
        /// Returns every t_objectproperties row of objectID as a TagValue, mapping Property to Tag.
        /// GetValue(...).ToString() turns database nulls into empty strings, so a null Value or
        /// Notes comes back as "" and not null. objectID is concatenated without quotes, so callers
        /// pass the numeric id as text. Returns null when reading fails.
        /// </summary>
        private List<TagValue> GetTagValuesListFromObjectID(String objectID, IDbConnection connection)
        {
            cm.logger.log("DEBUG", " Start GetTagValuesListFromObjectID", 0);

            String queryTv = "SELECT op.Property name, op.Value value,op.Notes notes FROM t_objectproperties op " +
                "WHERE op.Object_ID = " + objectID;

            IDataReader dr = dbm.ExecuteQuery(connection, queryTv);
            List<TagValue> listTagValuesFull = new List<TagValue>();
            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        TagValue tv = new TagValue
                        {
                            Tag = dr.GetValue(dr.GetOrdinal("name")).ToString(),
                            Value = dr.GetValue(dr.GetOrdinal("value")).ToString(),
                            Notes = dr.GetValue(dr.GetOrdinal("notes")).ToString()
                        };
                        listTagValuesFull.Add(tv);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetTagValuesListFromObjectID: close datareader", 0);
                return listTagValuesFull;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetTagValuesListFromObjectID: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        /// <summary>
        /// Reads the aliased columns of the element query into a string dictionary keyed by the
        /// alias names that GetEAElementByGuid indexes. No row gives an empty dictionary. A second
        /// row would repeat a key, Add would throw, and the catch would return null, so the query
        /// must match at most one row.
        /// </summary>
        private Dictionary<String, String> MakeDictForElementByGuid(IDbConnection connection, String query, Dictionary<string, object> parameters)
        {
            cm.logger.log("DEBUG", "Start MakeDictForElement", 0);

            Dictionary<String, String> dic = new Dictionary<String, String>();

            try
            {
                // Unlike most readers here, the query runs inside the try, so execution errors are
                // logged and turned into a null return as well.
                IDataReader dr = dbm.ExecuteQueryWithParams(connection, query, parameters);
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        String objectID = dr.GetValue(dr.GetOrdinal("objectID")).ToString();
                        String name = dr.GetValue(dr.GetOrdinal("name")).ToString();
                        String objectType = dr.GetValue(dr.GetOrdinal("objectType")).ToString();
                        String stereotype = dr.GetValue(dr.GetOrdinal("stereotype")).ToString();
                        String notes = dr.GetValue(dr.GetOrdinal("notes")).ToString();
                        String alias = dr.GetValue(dr.GetOrdinal("alias")).ToString();
                        String version = dr.GetValue(dr.GetOrdinal("version")).ToString();
                        String status = dr.GetValue(dr.GetOrdinal("status")).ToString();
                        String phase = dr.GetValue(dr.GetOrdinal("phase")).ToString();
                        String author = dr.GetValue(dr.GetOrdinal("author")).ToString();
                        String packageID = dr.GetValue(dr.GetOrdinal("packageID")).ToString();

                        dic.Add("objectID", objectID);
                        dic.Add("name", name);
                        dic.Add("objectType", objectType);
                        dic.Add("stereotype", stereotype);
                        dic.Add("notes", notes);
                        dic.Add("alias", alias);
                        dic.Add("version", version);
                        dic.Add("status", status);
                        dic.Add("phase", phase);
                        dic.Add("author", author);
                        dic.Add("packageID", packageID);

                    }
                }
                dr.Close();

                cm.logger.log("DEBUG", "MakeDictForElement: Close datareader", 0);
                return dic;
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "MakeDictForElement-Exception creating the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        /// <summary>
        /// Same as MakeDictForElementByGuid, but runs an unparameterised query and stores the guid
        /// column under "guid" instead of objectID. The at-most-one-row rule applies in the same
        /// way.
        /// </summary>
        private Dictionary<String, String> MakeDictForElementByObjID(IDbConnection connection, String query)
        {
            cm.logger.log("DEBUG", "Start MakeDictForElement", 0);

            Dictionary<String, String> dic = new Dictionary<String, String>();

            try
            {
                IDataReader dr = dbm.ExecuteQuery(connection, query);
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        String guid = dr.GetValue(dr.GetOrdinal("guid")).ToString();
                        String name = dr.GetValue(dr.GetOrdinal("name")).ToString();
                        String objectType = dr.GetValue(dr.GetOrdinal("objectType")).ToString();
                        String stereotype = dr.GetValue(dr.GetOrdinal("stereotype")).ToString();
                        String notes = dr.GetValue(dr.GetOrdinal("notes")).ToString();
                        String alias = dr.GetValue(dr.GetOrdinal("alias")).ToString();
                        String version = dr.GetValue(dr.GetOrdinal("version")).ToString();
                        String status = dr.GetValue(dr.GetOrdinal("status")).ToString();
                        String phase = dr.GetValue(dr.GetOrdinal("phase")).ToString();
                        String author = dr.GetValue(dr.GetOrdinal("author")).ToString();
                        String packageID = dr.GetValue(dr.GetOrdinal("packageID")).ToString();

                        dic.Add("guid", guid);
                        dic.Add("name", name);
                        dic.Add("objectType", objectType);
                        dic.Add("stereotype", stereotype);
                        dic.Add("notes", notes);
                        dic.Add("alias", alias);
                        dic.Add("version", version);
                        dic.Add("status", status);
                        dic.Add("phase", phase);
                        dic.Add("author", author);
                        dic.Add("packageID", packageID);
                    }
                }
                dr.Close();

                cm.logger.log("DEBUG", "MakeDictForElement: Close datareader", 0);
                return dic;
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "MakeDictForElement-Exception creating the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        /// <summary>
        /// Flattens every column of every row into one list of strings, keeping database nulls as
        /// null entries. With the single-column SELECT built by GetElementByIntegrationData, this
        /// gives one guid per result row in database order. An object is repeated when the joins
        /// return it more than once. GetString expects text columns. Failures are logged and
        /// replaced by a bare Exception.
        /// </summary>
        private List<String> MakeListFromDrForGetElement(String query, IDbConnection connection)
        {
            cm.logger.log("DEBUG", " Start MakeListFromDrForGetElement", 0);

            List<String> iDs = new List<string>();

            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        // Reads all columns, not just the first, so a query selecting several text
                        // columns would interleave their values in one flat list, row after row.
                        for (int i = 0; i < dr.FieldCount; i++)
                        {
                            if (dr.IsDBNull(i))
                            {
                                iDs.Add(null);
                            }
                            else
                            {
                                iDs.Add(dr.GetString(i));
                            }
                        }
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "MakeListFromDrForGetElement: close datareader", 0);
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "MakeListFromDrForGetElement: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                throw new Exception();
            }
            return iDs;
        }

        /// <summary>
        /// Pushes the listed attributes of modElement onto an existing element, then writes the
        /// given tagged values, in that order. A null Element makes the call do nothing. Both
        /// helpers log and swallow their own exceptions, so a failed attribute update does not stop
        /// the tag update. The rethrow here only sees errors raised outside those helpers.
        /// </summary>
        public void SyncronizeElement(EAElement Element, model.Element modElement, List<String> Attributes, List<TagValue> TaggedValues, IDbConnection connection)
        {
            cm.logger.log("DEBUG", " Start SyncronizeElement", 0);

            try
            {
                if (Element != null)
                {
                    //SE HACE EL SET DE LOS ATRIBUTOS
                    SetAttributesValue(Element, modElement, Attributes, connection);
                    //SE HACE EL SET DE LOS TAG VALUES
                    SetTagValuesByNames(Element, TaggedValues, connection);

                    cm.logger.log("INFO", "SyncronizeElement - synchronized element:" + Element.Name + " and stereotype:" + Element.Stereotype, 0);
                }

            }
            catch (Exception ex)
            {
                logger.log("ERROR", "SyncronizeElement-Exception : " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                throw ex;
            }
        }

        /// <summary>
        /// Builds one UPDATE of t_object for the element's guid from the attribute names in
        /// Attributes. Each value is copied from modElement both into the statement and into the
        /// in-memory Element. Recognised names are Name, Author, Notes (column Note), Alias,
        /// Version, Status and Phase, and any other name is ignored. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        private void SetAttributesValue(EAElement Element, model.Element modElement, List<String> Attributes, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start SetAttributesValue ", 0);

            try
            {
                cm.logger.log("DEBUG", "SetAttributesValue: synchronizing attributes of the element with type: " + Element.ObjectType + ", GUID: " + Element.ea_guid, 0);

                String strWhereAttributes = "UPDATE t_object SET ";
                int contAtributesModified = 0;
                foreach (String s in Attributes)
                {
                    if (s == "Name")
                    {
                        // In memory, an empty or null name is replaced by the element's
                        // stereotype.
                        Element.Name = String.IsNullOrEmpty(modElement.Name) ? modElement.Stereotype : modElement.Name;
                        // Each assignment ends in " ,", and the comma after the last one is
                        // trimmed once the loop ends. Escape doubles single quotes, so a value
                        // it's is written as 'it''s'.
                        strWhereAttributes = strWhereAttributes + "Name = '" + this.Escape(modElement.Name) + "' ,";
                        contAtributesModified++;
                    }

                    //Se verifica el atributo autor
                    else if (s == "Author")
                    {
                        Element.Author = modElement.Author;
                        // Escape returns null for a null value, and concatenating null in C# adds
                        // nothing. A null model value is therefore written as '' and clears the
                        // column to an empty string, not to NULL.
                        strWhereAttributes = strWhereAttributes + "Author = '" + this.Escape(modElement.Author) + "' ,";
                        contAtributesModified++;
                    }
                    //Verificación del atributo nota del elemento
                    else if (s == "Notes")
                    {
                        Element.Notes = modElement.Notes;
                        strWhereAttributes = strWhereAttributes + "Note = '" + this.Escape(modElement.Notes) + "' ,";
                        contAtributesModified++;
                    }
                    //Se verifica el atributo Alias
                    else if (s == "Alias")
                    {
                        Element.Alias = modElement.Alias;
                        strWhereAttributes = strWhereAttributes + "Alias = '" + this.Escape(modElement.Alias) + "' ,";
                        contAtributesModified++;
                    }

                    //Se verifica el atributo versión
                    else if (s == "Version")
                    {
                        Element.Version = modElement.Version;
                        strWhereAttributes = strWhereAttributes + "Version = '" + this.Escape(modElement.Version) + "' ,";
                        contAtributesModified++;
                    }

                    //Se verifica el atributo estado
                    else if (s == "Status")
                    {
                        Element.Status = modElement.Status;
                        strWhereAttributes = strWhereAttributes + "Status = '" + this.Escape(modElement.Status) + "' ,";
                        contAtributesModified++;
                    }
                    //Se verifica el atributo fase
                    else if (s == "Phase")
                    {
                        Element.Phase = modElement.Phase;
                        strWhereAttributes = strWhereAttributes + "Phase = '" + this.Escape(modElement.Phase) + "' ,";
                        contAtributesModified++;
                    }
                }

                //Se realiza la ejecución del query si existen atributos.
                if (Attributes.Count > 0)
                {
                    strWhereAttributes.TrimEnd(',');
                    // TrimEnd removes only the trailing comma. Example: Attributes ["Name",
                    // "Status"] gives UPDATE t_object SET Name = 'N' ,Status = 'Proposed'  WHERE
                    // t_object.ea_guid = '{...}', with the element's guid in braces.
                    string strWhereAttributesFinal = strWhereAttributes.TrimEnd(',');
                    strWhereAttributesFinal = strWhereAttributesFinal + " WHERE t_object.ea_guid = '" + Element.ea_guid + "'";
                    dbm.ExecuteNonQueryMethods(connection, strWhereAttributesFinal);
                    cm.logger.log("INFO", "SetAttributesValue: " + contAtributesModified.ToString() + " attributes of the element ", 0);
                }
                else
                {
                    cm.logger.log("INFO", "SetAttributesValue: element without attributes", 0);
                }
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "SetAttributesValue-Exception: " + ex, 0);
            }
        }

        /// <summary>
        /// Upserts one tagged value of elementID in t_objectproperties. A lookup by element id and
        /// property name decides between an UPDATE of that row and an INSERT of a new row with a
        /// fresh braced guid. Values shorter than 255 characters go into Value; longer values store
        /// '&lt;memo&gt;' in Value and the text in Notes. A non-null Notes overrides both.
        /// Exceptions are only logged.
        /// </summary>
        private void SetTaggedValue(int elementID, TagValue tagValue, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "SetTaggedValue start", 0);

            String getporpertyTableElement = "SELECT o.ea_guid guid FROM t_object o,t_objectproperties tp " +
                "WHERE o.Object_ID = tp.Object_ID AND " +
                "o.Object_ID = " + elementID.ToString() + " AND " +
                "tp.Property ='" + this.Escape(tagValue.Tag) + "'";

            try
            {
                cm.logger.log("DEBUG", "SetTaggedValue(Query): " + getporpertyTableElement, 0);
                string guidPropertyTableElement = GetOneValueFromDr(getporpertyTableElement, connection, "guid");

                String setPorpertyTableElement;

                // Unquoted "NULL" is spliced in as the SQL keyword, so a tag with null Value and
                // null Notes clears both columns of an existing row.
                String valuePropertyTable = "NULL";
                String notesPropertyTable = "NULL";

                if (tagValue.Value != null)
                {
                    // Example: a 300-character value gives Value '<memo>' and Notes set to the
                    // escaped text. A 20-character value gives Value set to that text and Notes
                    // NULL. The length is measured before escaping, so doubled quotes can make the
                    // stored text longer than 254 characters.
                    if (tagValue.Value.Length < 255)
                    {
                        valuePropertyTable = "'" + this.Escape(tagValue.Value) + "'";
                    }
                    else
                    {
                        valuePropertyTable = "'<memo>'";
                        notesPropertyTable = "'" + this.Escape(tagValue.Value) + "'";
                    }
                }

                // Checked after Value, so notes take precedence. A tag with value x and notes n is
                // stored as Value '<memo>' and Notes 'n'.
                if (tagValue.Notes != null)
                {
                    valuePropertyTable = "'<memo>'";
                    notesPropertyTable = "'" + this.Escape(tagValue.Notes) + "'";
                }

                // GetOneValueFromDr returns "" when no row matched the element and property name,
                // and that empty result is what selects the INSERT branch.
                if (guidPropertyTableElement != "")
                {
                    setPorpertyTableElement = "UPDATE t_objectproperties " +
                        " SET Value = " + valuePropertyTable + "," +
                        " Notes = " + notesPropertyTable +
                        " WHERE Object_ID = " + elementID.ToString() +
                        " AND Property = '" + this.Escape(tagValue.Tag) + "'";
                }
                else
                {
                    // Property is matched by name, so a tag already present on this element is
                    // updated in place rather than added twice. A new row gets an upper-case
                    // braced guid like the others generated here.
                    setPorpertyTableElement = "INSERT INTO t_objectproperties " +
                        "(Property,Value,Notes,Object_ID, ea_guid) " +
                        "VALUES(" +
                        "'" + this.Escape(tagValue.Tag) + "'," +
                        valuePropertyTable + "," +
                        notesPropertyTable + "," +
                        "" + elementID.ToString() + "," +
                        "'{" + System.Guid.NewGuid().ToString("D").ToUpper() + "}')";
                }

                cm.logger.log("DEBUG", "SetTaggedValue(Query): " + setPorpertyTableElement, 0);
                dbm.ExecuteNonQueryMethods(connection, setPorpertyTableElement);
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "SetTaggedValue - synchronizing tagged values: " + ex, 0);
            }
        }

        /// <summary>
        /// Runs a text query and returns columnName from the last row read, as a string, or "" when
        /// no row matches. A database null also yields "". Errors are logged and replaced by a bare
        /// Exception, which SetTaggedValue catches.
        /// </summary>
        private String GetOneValueFromDr(string query, IDbConnection connection, string columnName)
        {
            cm.logger.log("DEBUG", " Start GetOneValueFromDr", 0);

            string resultString = "";

            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        resultString = dr.GetValue(dr.GetOrdinal(columnName)).ToString();
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetOneValueFromDr: close datareader", 0);

            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetOneValueFromDr: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                throw new Exception();
            }
            return resultString;
        }

        /// <summary>
        /// Applies each tagged value in list order through SetTaggedValue. cont counts calls, not
        /// successful writes, because SetTaggedValue swallows its own errors. A null list throws on
        /// Count, and that error is logged here.
        /// </summary>
        private void SetTagValuesByNames(EAElement element, List<TagValue> tagValuesFull, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "SetTagValuesByNames start", 0);

            int cont = 0;
            try
            {
                for (int i = 0; i < tagValuesFull.Count; i++)
                {
                    SetTaggedValue(element.ObjectID, tagValuesFull[i], connection);
                    cont++;
                }
                cm.logger.log("INFO", "SetTagValuesByNames - synchronized: " + cont.ToString() + "tag values of the element ", 0);
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "SetTagValuesByNames - Exception when setting tag value: " + element.Name + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
            }
        }

        /// <summary>
        /// Moves an element by rewriting its t_object Package_ID to the target package's id and
        /// resetting ParentID to 0, matching the row by ea_guid. Both numbers are written as quoted
        /// strings. Errors are logged and not rethrown, so the caller is not told whether the move
        /// happened.
        /// </summary>
        public void MoveElementToPackage(EAElement Element, EAPackage Package, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "MoveElementToPackage - Moving Element: " + Element.Name + " to package: " + Package.Name, 0);
            string query = "UPDATE t_object SET Package_ID = '" + Package.Package_ID.ToString() + "', ParentID = '0' WHERE ea_guid = '" + Element.ea_guid + "'";
            try
            {
                dbm.ExecuteNonQueryMethods(connection, query);
                cm.logger.log("INFO", "MoveElementToPackage - Moved Element: " + Element.Name + " to package: " + Package.Name, 0);
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "MoveElementToPackage - Exception when moving the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
            }
        }

        //Función privada que sirve para escapar los caracteres en la cadena
        private string Escape(string cadena)
        {
            // Doubles every single quote so the value can sit inside a '...' SQL literal: it's
            // becomes it''s. Null is returned unchanged, which callers use to tell a missing value
            // from an empty one.
            if (cadena != null)
            {
                cadena = cadena.Replace("'", "''");
            }
            return cadena;
        }

        /// <summary>
        /// Formats the local time as two-digit year, month and day, a dot, then 24-hour hour and
        /// minute, giving an eleven-character label. Each call reads the clock again.
        /// </summary>
        private string GetCurrentVersion()
        {
            // Obtener la fecha y hora actual
            DateTime now = DateTime.Now;

            // Formatear la cadena en el formato "yyMMdd.HHmm"
            string dateTime = now.ToString("yyMMdd.HHmm");

            return dateTime;
        }
        /*
        // Function to generate the snapshot: Create the request for t_snapshot and t_verion and also execute it.
        */
        public void GeneratePackageSnapshot(String packageGuid, IDbConnection connection)
        {
            // Stores a baseline of packageGuid. MakeBinContent produces the zipped XML, then one
            // t_snapshot row holding it and one t_version row are inserted. The two rows are
            // linked because the snapshot's SeriesID is the version's VersionID. Nothing is
            // written when the content is null or not smaller than 102,400,000 bytes. Exceptions
            // are logged, and the finally block closes the caller's connection in every case, so
            // it cannot be reused afterwards.
            cm.logger.log("DEBUG", " start GeneratePackageSnapshot", 0);
            try
            {
                logger.log("INFO", "GeneratePackageSnapshot - Creating baseline for element with guid: " + packageGuid + "-version: " + GetCurrentVersion(), 0);
                //Se declara el diccionario que contendra las columnas de la tabla t snapshot y se unira para ejecutar la query.
                Dictionary<string, string> tableTSnapshot = new Dictionary<string, string>();
                Dictionary<string, string> tableTVersion = new Dictionary<string, string>();

                // Se prepara el binContent1 que contendrá el package convertido en XML      
                byte[] binContent1 = MakeBinContent(packageGuid, connection);

                if (binContent1 != null)
                {
                    long binaryLength = binContent1.Length; // binaryLength es de tipo long

                    // The limit is compared with the zipped byte count, not with the length of the
                    // XML text before compression.
                    if (binaryLength < 102400000)
                    {
                        // Ajustar parámetros para que coincida con t_snapshot
                        string snapshotID = "{" + System.Guid.NewGuid().ToString("D").ToUpper() + "}";
                        // seriesID is the value shared with t_version's VersionID, while
                        // snapshotID identifies only the t_snapshot row.
                        string seriesID = "{" + System.Guid.NewGuid().ToString("D").ToUpper() + "}";

                        // Contruccion del diccionario para la tabla  t_snapshot
                        tableTSnapshot.Add("SnapshotID", snapshotID);
                        tableTSnapshot.Add("SeriesID", seriesID);
                        tableTSnapshot.Add("Position", "0");
                        tableTSnapshot.Add("SnapshotName", "DataBaselinePackageSnapshot");
                        // Null entries in this dictionary become DBNull when SetTSnapshotRegister
                        // binds its parameters.
                        tableTSnapshot.Add("Notes", null);
                        tableTSnapshot.Add("Style", "<EMPTY>");
                        tableTSnapshot.Add("ElementID", packageGuid);
                        tableTSnapshot.Add("ElementType", "Package");
                        tableTSnapshot.Add("StrContent", null);
                        tableTSnapshot.Add("BinContent2", "NULL");

                        // Construccion del diccionario para la tabla t_Version
                        tableTVersion.Add("ElementID", packageGuid);
                        tableTVersion.Add("VersionID", seriesID);
                        tableTVersion.Add("ElementType", "BaselinePackageSnapshot");
                        tableTVersion.Add("Flags", "T=0");
                        tableTVersion.Add("ExternalFile", null);
                        // Notes carries the yyMMdd.HHmm label and VersionDate the full local
                        // timestamp as text; Owner comes from the configured user name.
                        tableTVersion.Add("Notes", GetCurrentVersion());
                        tableTVersion.Add("Owner", cm.EA_USERNAME);
                        tableTVersion.Add("VersionDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        tableTVersion.Add("Branch", null);
                        tableTVersion.Add("ElementXML", "");

                        // Se ejecutan los procedimientos para cada tabla
                        bool resultInsertSnapshot = SetTSnapshotRegister(tableTSnapshot, binContent1, connection);
                        // Both inserts run even when the first one failed, because each returns
                        // false instead of throwing. Only a pair of successes is logged as a
                        // created snapshot.
                        bool resultInsertVersion = SetTVersionRegister(tableTVersion, connection);

                        // Se realiza la validación de que hayan ido bien ambas inserciones para poder realizar la generación
                        if (resultInsertSnapshot & resultInsertVersion)
                        {
                            logger.log("INFO", "GeneratePackageSnapshot - Snapshot created successfully for: " + packageGuid, 0);
                        }
                    }
                    else
                    {
                        logger.log("ERROR", string.Format("GeneratePackageSnapshot: BinContent is larger than {0} bytes. ", binaryLength) +
                                            "The insertion into t_snapshot and t_version is not possible.", 0);
                    }
                }

            }
            catch (Exception ex)
            {
                logger.log("ERROR", "GeneratePackageSnapshot - Error when generating baseline - " + ex.Message + " - " + ex.StackTrace, 0);
            }
            finally
            {
                //Se cierra en conexion.
                connection.Close();
                cm.logger.log("INFO", "GeneratePackageSnapshot - close connection", 0);
            }
        }

        /*
         * Method: MakeBinContent
         * Description: This function generates the XML for the BinContent column of the t_snapshot table. The XML is created from the XML of the elements contained within a package.
         */

        private byte[] MakeBinContent(String packageGuid, IDbConnection connection)
        {
            // Builds the snapshot XML with XmlManager, prefixes an XML declaration, encodes the
            // text as UTF-16 and zips it into a single entry. Returns null when the generated
            // document is null or when any step throws, and GeneratePackageSnapshot then writes
            // nothing.
            cm.logger.log("DEBUG", "Start MakeBinContent", 0);

            try
            {
                //Aqui se obtiene el paquete en un dictionary para poder manipularlo.
                XmlManager xmlRoot = new XmlManager(ref cm, this);

                XDocument xmlDoc = xmlRoot.GenerateSnapshotXml(packageGuid, connection);

                // Se convierte el resultado en un texto.
                if (xmlDoc != null)
                {
                    // XDocument.ToString does not emit an XML declaration, so one is added by
                    // hand. DisableFormatting writes the document without indentation, so the only
                    // line break is the one after the declaration.
                    string xmlContent = "<?xml version=\"1.0\" standalone=\"no\" ?>\n" + xmlDoc.ToString(SaveOptions.DisableFormatting);
                        
                    // Encoding.Unicode is little-endian UTF-16, and GetBytes adds no byte-order
                    // mark. Most characters take two bytes, so the uncompressed entry is about
                    // twice the character count.
                    return MakesZipFromZip(System.Text.Encoding.Unicode.GetBytes(xmlContent));
                }
                else
                {
                    logger.log("ERROR", "MakeBinContent: xmlDoc with snapshot content is null", 0);
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "MakeBinContent-Exception: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        /// <summary>
        /// Wraps textToZip in a zip archive with one entry named str.dat and returns the archive
        /// bytes. The entry stream is disposed first, then the archive, which writes the central
        /// directory when disposed. leaveOpen true keeps the MemoryStream readable after that, so
        /// ToArray sees a complete archive.
        /// </summary>
        private static byte[] MakesZipFromZip(byte[] textToZip)
        {
            using (var output = new MemoryStream())
            {
                using (var ziparchive = new ZipArchive(output, ZipArchiveMode.Create, true))
                using (var writer = ziparchive.CreateEntry("str.dat").Open())
                {
                    writer.Write(textToZip, 0, textToZip.Length);
                }
                return output.ToArray();
            }
        }

        /// <summary>
        /// Inserts one t_snapshot row from the ten-key dictionary built in GeneratePackageSnapshot,
        /// with the zipped bytes in binContent1. All ten keys must be present, or the lookup throws
        /// and false is returned. Null Notes, StrContent and content are bound as DBNull. Returns
        /// true once the statement has run and false on any exception.
        /// </summary>
        public bool SetTSnapshotRegister(Dictionary<string, string> parameters, byte[] binContent1, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start SetTSnapshotRegister", 0);

            try
            {
                // Construcción del query para la tabla t_snapshot
        string snapshotID =   parameters["SnapshotID"];
        string seriesID =     parameters["SeriesID"];
        string position =     parameters["Position"];
        string snapshotName = parameters["SnapshotName"];
        string notes =        parameters["Notes"];
        string style =        parameters["Style"];
        string elementID =    parameters["ElementID"];
        string elementType =  parameters["ElementType"];
        string StrContent =   parameters["StrContent"];
        string binContent2 =  parameters["BinContent2"]; // No se usa, va a NULL
        string insertSnapshot = @"
INSERT INTO t_snapshot (SnapshotID, SeriesID, Position, SnapshotName, Notes, Style, ElementID, ElementType, StrContent, binContent1, binContent2)
VALUES (@SnapshotID, @SeriesID, @Position, @SnapshotName, @Notes, @Style, @ElementID, @ElementType, @StrContent, @binContent1, @binContent2)
";

var snapshotParams = new Dictionary<string, object>
{
    { "@SnapshotID",     snapshotID },
    { "@SeriesID",       seriesID },
    { "@Position",       position },
    { "@SnapshotName",   snapshotName },
    { "@Notes",          (object)notes ?? DBNull.Value },
    { "@Style",          style },
    { "@ElementID",      elementID },
    { "@ElementType",    elementType },
    { "@StrContent",     (object)StrContent ?? DBNull.Value },
    { "@binContent1",    (object)binContent1 ?? DBNull.Value },
    { "@binContent2",    null } // NULL si no se usa
                    };

                cm.logger.log("DEBUG", "SetTSnapshotRegister-Insert(Query): " + insertSnapshot, 0);
                dbm.ExecuteNonQueryWithParams(connection, insertSnapshot, snapshotParams);
                return true;
            }
            catch (Exception e)
            {
                logger.log("ERROR", "SetTSnapshotRegister-Exception creating the element: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]", 0);
                return false;
            }
        }

        /// <summary>
        /// Inserts one t_version row from the ten-key dictionary GeneratePackageSnapshot builds.
        /// ExternalFile and Branch may be null and become DBNull, ElementXML is always bound as an
        /// empty string, and VersionDate is bound as the formatted text. Returns false on any
        /// exception, including a missing key.
        /// </summary>
        public bool SetTVersionRegister(Dictionary<string, string> parameters, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start SetTVersionRegister", 0);

            try
            {
                // Construcción del query para la tabla t_version

    string ElementID =    parameters["ElementID"];
    string VersionID =    parameters["VersionID"];
    string ElementType =  parameters["ElementType"];
    string Flags =        parameters["Flags"];
    string ExternalFile = parameters["ExternalFile"];
    string Notes =        parameters["Notes"];
    string Owner =        parameters["Owner"];
    string VersionDate =  parameters["VersionDate"];
    string Branch =       parameters["Branch"];
    string ElementXML =   parameters["ElementXML"];
    string insertVersion = @"
INSERT INTO t_version (ElementID, VersionID, ElementType, Flags, ExternalFile, Notes, Owner, VersionDate, Branch, ElementXML)
VALUES (@ElementID, @VersionID, @ElementType, @Flags, @ExternalFile, @Notes, @Owner, @VersionDate, @Branch, @ElementXML)";

var versionParams = new Dictionary<string, object>
{
    { "@ElementID",    ElementID },
    { "@VersionID",    VersionID },
    { "@ElementType",  ElementType },
    { "@Flags",        Flags },
    { "@ExternalFile", (object)ExternalFile ?? DBNull.Value },
    { "@Notes",        Notes },
    { "@Owner",        Owner },
    { "@VersionDate",  VersionDate },
    { "@Branch",       (object)Branch ?? DBNull.Value },
    { "@ElementXML",   "" }
                    };
                cm.logger.log("DEBUG", "SetTVersionRegister-Insert(Query): " + insertVersion, 0);
                dbm.ExecuteNonQueryWithParams(connection, insertVersion, versionParams);
                return true;
            }
            catch (Exception e)
            {
                logger.log("ERROR", "SetTVersionRegister-Exception creating the element: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]", 0);
                return false;
            }
        }

        //Function that returns Attachment image name file path
        public String GetDiagramAttachmentName(String diagramGUID, IDbConnection connection)
        {
            // Returns the temporary image path for diagramGUID, built as cm.tmpPath + trimmed guid
            // + ".png", so tmpPath must end with a path separator. The path is returned once
            // assigned. Null comes back only when an exception happens before the assignment, as
            // with a null guid, whose Trim throws.
            cm.logger.log("DEBUG", " Start GetDiagramAttachmentName", 0);

            //Se inicaliza la variable string que será retornada.
            String pathToReturnString = null;

            try
            {
                //Declaración de la variable necesaria para la obtención del diagrama y endode se seleccionará finalmente.
                diagramGUID = diagramGUID.Trim();

                EADiagram diagram = GetEADiagramByGuid(diagramGUID, connection);

                pathToReturnString = cm.tmpPath + diagramGUID + ".png";

                //Se evalua el si aun no se ha generado la imagen para no tener que generadla todas etapas que sean consultadas.
                logger.log("DEBUG", "Checking existence of file: " + pathToReturnString, 0);
                if (!File.Exists(pathToReturnString))
                {
                    logger.log("DEBUG", "Creating file: " + pathToReturnString, 0);

                    if (!File.Exists(pathToReturnString))
                    {
                        logger.log("ERROR", "Not able to save diagram image to file: " + pathToReturnString, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "Generating image file: " + ex.Message + " - " + ex.StackTrace, 0);
            }

            return pathToReturnString;
        }

        /// <summary>
        /// Builds an EADiagram carrying the given guid and, when t_diagram has a row for it, its
        /// Diagram_ID. A missing row leaves DiagramID unassigned because MakeIntFromDr returns 0 in
        /// that case.
        /// </summary>
        private EADiagram GetEADiagramByGuid(String diagramGUID, IDbConnection connection)
        {
            cm.logger.log("DEBUG", " Start GetDiagramByGuid", 0);
            int diagramID;
            EADiagram diagram = new EADiagram();
            diagram.EA_guid = diagramGUID;
            String query = "SELECT d.Diagram_ID diagramID FROM t_diagram d WHERE d.ea_guid = @diagramGuid";
            var parameters = new Dictionary<string, object>
            {
                { "@diagramGuid", diagramGUID }
            };

            diagramID = MakeIntFromDr(query, parameters, connection);
            if (diagramID != 0)
            {
                diagram.DiagramID = diagramID;
            }

            return diagram;
        }

        /// <summary>
        /// Runs a parameterised query and returns the first column of the last row as Int32, or 0
        /// when there is no row. The column must come back as an int for GetInt32. Errors are
        /// logged and replaced by a bare Exception.
        /// </summary>
        private int MakeIntFromDr(String query, Dictionary<string, object> parameters, IDbConnection connection)
        {
            cm.logger.log("DEBUG", " Start MakeIntFromDr", 0);
            int ID = 0;
            IDataReader dr = dbm.ExecuteQueryWithParams(connection, query, parameters);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        ID = dr.GetInt32(0);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "MakeIntFromDr: close datareader", 0);
                return ID;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "MakeIntFromDr: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                throw new Exception();
            }
        }

        //Integration and Debugging Functions

        /*
         * Method:  GetPackageDTOByGuid
         * Description:  This method creates a PackageDTO class type. It calls various subsequent functions to fill each of 
         *                the fields of the package class.
         */
        public PackageDTO GetPackageDTOByGuid(String guid, IDbConnection connection)
        {
            // Maps every column of the t_package row with ea_guid = guid into a PackageDTO.
            // Database nulls become 0 for some int columns and null for the nullable ones. String
            // and date columns use as-casts, which also give null for a value of another type.
            // Returns null when no row matched or on any error.
            cm.logger.log("DEBUG", "Start GetPackageDTOByGuid", 0);
            try
            {
                PackageDTO package = new PackageDTO();

                String query = "SELECT * FROM t_package WHERE ea_guid = @guid";
                var parameters = new Dictionary<string, object>
                {
                    { "@guid", guid }
                };

                IDataReader dr = dbm.ExecuteQueryWithParams(connection, query, parameters);

                if (dr != null)
                {
                    while (dr.Read())
                    {
                        package.Package_ID = dr["Package_ID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Package_ID"]);
                        package.Name = dr["Name"] as string;
                        package.Parent_ID = dr["Parent_ID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Parent_ID"]) : null; ;
                        package.CreatedDate = dr["CreatedDate"] as DateTime?;
                        package.ModifiedDate = dr["ModifiedDate"] as DateTime?;
                        package.Notes = dr["Notes"] as string;
                        package.ea_guid = dr["ea_guid"] as string;
                        package.XMLPath = dr["XMLPath"] as string;
                        package.IsControlled = dr["IsControlled"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsControlled"]);
                        package.LastLoadDate = dr["LastLoadDate"] as DateTime?;
                        package.LastSaveDate = dr["LastSaveDate"] as DateTime?;
                        package.Version = dr["Version"] as string;
                        package.Protected = dr["Protected"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Protected"]);
                        package.PkgOwner = dr["PkgOwner"] as string;
                        package.UMLVersion = dr["UMLVersion"] as string;
                        package.UseDTD = dr["UseDTD"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["UseDTD"]);
                        package.LogXML = dr["LogXML"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["LogXML"]);
                        package.CodePath = dr["CodePath"] as string;
                        package.Namespace = dr["Namespace"] as string;
                        package.TPos = dr["TPos"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["TPos"]) : null;
                        package.PackageFlags = dr["PackageFlags"] as string;
                        package.BatchSave = dr["BatchSave"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["BatchSave"]) : null; ;
                        package.BatchLoad = dr["BatchLoad"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["BatchLoad"]) : null; ;
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetPackageDTOByGuid: Close datareader", 0);

                cm.logger.log("DEBUG", "GetPackageDTOByGuid: Package with guid: " + guid + " was found", 0);
                return package.ea_guid != null ? package : null;
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "GetPackageDTOByGuid-Exception creating the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }

        }
        /*
        * Method:  GetChildrenPackagesFromPackageDTO
        * Description:  This method calls the subsequent functions to create a pkg object and then add it to the pkg list. 
        *                If this package has a child package then the function is called again with the child package as parameter.
        */

        public List<PackageDTO> GetChildrenPackagesFromPackageDTO(String parentGuid, int parentId, IDbConnection connection)
        {

            // Returns the direct child packages of parentId as PackageDTOs, one level only with no
            // descent into grandchildren. Each child is tagged with parentGuid so the caller can
            // link children to their parent by guid. Returns an empty list for a leaf package and
            // null when reading fails.
            cm.logger.log("DEBUG", " Start GetChildrenPackagesFromPackageDTO", 0);

            //Se declara la Lista que será retornada y la query a ser dada
            List<PackageDTO> listOfPackages = new List<PackageDTO>();

            String query = "SELECT * FROM t_package WHERE Parent_ID = " + parentId.ToString();

            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        PackageDTO packageDTO = new PackageDTO
                        {
                            Package_ID = dr["Package_ID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Package_ID"]),
                            Name = dr["Name"] as string,
                            Parent_ID = dr["Parent_ID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Parent_ID"]) : null,
                            Parent_guid = parentGuid,
                            CreatedDate = dr["CreatedDate"] as DateTime?,
                            ModifiedDate = dr["ModifiedDate"] as DateTime?,
                            Notes = dr["Notes"] as string,
                            ea_guid = dr["ea_guid"] as string,
                            XMLPath = dr["XMLPath"] as string,
                            IsControlled = dr["IsControlled"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsControlled"]),
                            LastLoadDate = dr["LastLoadDate"] as DateTime?,
                            LastSaveDate = dr["LastSaveDate"] as DateTime?,
                            Version = dr["Version"] as string,
                            Protected = dr["Protected"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Protected"]),
                            PkgOwner = dr["PkgOwner"] as string,
                            UMLVersion = dr["UMLVersion"] as string,
                            UseDTD = dr["UseDTD"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["UseDTD"]),
                            LogXML = dr["LogXML"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["LogXML"]),
                            CodePath = dr["CodePath"] as string,
                            Namespace = dr["Namespace"] as string,
                            TPos = dr["TPos"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["TPos"]) : null,
                            PackageFlags = dr["PackageFlags"] as string,
                            BatchSave = dr["BatchSave"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["BatchSave"]) : null,
                            BatchLoad = dr["BatchLoad"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["BatchLoad"]) : null
                        };
                        listOfPackages.Add(packageDTO);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetChildrenPackagesFromPackageDTO: close datareader", 0);
                cm.logger.log("DEBUG", $"GetChildrenPackagesFromPackageDTO: {listOfPackages.Count} package children were found for package with guid {parentGuid}", 0);
                return listOfPackages;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetChildrenPackagesFromPackageDTO: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }

        }

        /*
         * Method:  GetObjectDTOByGuid
         * Description:  This method creates a gettObjectDTOByGUID class type. It calls various subsequent functions to fill each of 
         *                the properties of the class.
         */
        public ObjectDTO GetObjectDTOByGuid(String guid, IDbConnection connection)
        {
            // Maps the t_object row with ea_guid = guid into an ObjectDTO. Unlike
            // GetPackageDTOByGuid, a missing row returns an empty ObjectDTO rather than null, so
            // callers must check its fields; null comes back only on an error.
            cm.logger.log("DEBUG", "Start GetObjectDTOByGuid", 0);
            try
            {
                ObjectDTO objectDTO = new ObjectDTO();

                String query = "SELECT * FROM t_object WHERE ea_guid = @guid";
                var parameters = new Dictionary<string, object>
                {
                    { "@guid", guid }
                };

                IDataReader dr = dbm.ExecuteQueryWithParams(connection, query, parameters);

                if (dr != null)
                {
                    while (dr.Read())
                    {
                        objectDTO.Object_ID = dr["Object_ID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Object_ID"]);
                        objectDTO.Object_Type = dr["Object_Type"] as string;
                        objectDTO.Diagram_ID = dr["Diagram_ID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Diagram_ID"]) : null;
                        objectDTO.Name = dr["Name"] as string;
                        objectDTO.Alias = dr["Alias"] as string;
                        objectDTO.Author = dr["Author"] as string;
                        objectDTO.Version = dr["Version"] as string;
                        objectDTO.Note = dr["Note"] as string;
                        objectDTO.Package_ID = dr["Package_ID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Package_ID"]) : null;
                        objectDTO.Stereotype = dr["Stereotype"] as string;
                        objectDTO.NType = dr["NType"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["NType"]) : null;
                        objectDTO.Complexity = dr["Complexity"] as string;
                        objectDTO.Effort = dr["Effort"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Effort"]) : null;
                        objectDTO.Style = dr["Style"] as string;
                        objectDTO.Backcolor = dr["Backcolor"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Backcolor"]) : null;
                        objectDTO.BorderStyle = dr["BorderStyle"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["BorderStyle"]) : null;
                        objectDTO.BorderWidth = dr["BorderWidth"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["BorderWidth"]) : null;
                        objectDTO.Fontcolor = dr["Fontcolor"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Fontcolor"]) : null;
                        objectDTO.Bordercolor = dr["Bordercolor"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Bordercolor"]) : null;
                        objectDTO.CreatedDate = dr["CreatedDate"] as DateTime?;
                        objectDTO.ModifiedDate = dr["ModifiedDate"] as DateTime?;
                        objectDTO.Status = dr["Status"] as string;
                        objectDTO.Abstract = dr["Abstract"] as string;
                        objectDTO.Tagged = dr["Tagged"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Tagged"]) : null;
                        objectDTO.PDATA1 = dr["PDATA1"] as string;
                        objectDTO.PDATA2 = dr["PDATA2"] as string;
                        objectDTO.PDATA3 = dr["PDATA3"] as string;
                        objectDTO.PDATA4 = dr["PDATA4"] as string;
                        objectDTO.PDATA5 = dr["PDATA5"] as string;
                        objectDTO.Concurrency = dr["Concurrency"] as string;
                        objectDTO.Visibility = dr["Visibility"] as string;
                        objectDTO.Persistence = dr["Persistence"] as string;
                        objectDTO.Cardinality = dr["Cardinality"] as string;
                        objectDTO.GenType = dr["GenType"] as string;
                        objectDTO.GenFile = dr["GenFile"] as string;
                        objectDTO.Header1 = dr["Header1"] as string;
                        objectDTO.Header2 = dr["Header2"] as string;
                        objectDTO.Phase = dr["Phase"] as string;
                        objectDTO.Scope = dr["Scope"] as string;
                        objectDTO.GenOption = dr["GenOption"] as string;
                        objectDTO.GenLinks = dr["GenLinks"] as string;
                        objectDTO.Classifier = dr["Classifier"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Classifier"]) : null;
                        objectDTO.ea_guid = dr["ea_guid"] as string;
                        objectDTO.ParentID = dr["ParentID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["ParentID"]) : null;
                        objectDTO.RunState = dr["RunState"] as string;
                        objectDTO.Classifier_guid = dr["Classifier_guid"] as string;
                        objectDTO.TPos = dr["TPos"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["TPos"]) : null;
                        objectDTO.IsRoot = dr["IsRoot"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsRoot"]);
                        objectDTO.IsLeaf = dr["IsLeaf"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsLeaf"]);
                        objectDTO.IsSpec = dr["IsSpec"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsSpec"]);
                        objectDTO.IsActive = dr["IsActive"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsActive"]);
                        objectDTO.StateFlags = dr["StateFlags"] as string;
                        objectDTO.PackageFlags = dr["PackageFlags"] as string;
                        objectDTO.Multiplicity = dr["Multiplicity"] as string;
                        objectDTO.StyleEx = dr["StyleEx"] as string;
                        objectDTO.EventFlags = dr["EventFlags"] as string;
                        objectDTO.ActionFlags = dr["ActionFlags"] as string;
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetObjectDTOByGuid: Close datareader", 0);

                cm.logger.log("DEBUG", "GetObjectDTOByGuid: objectDTO with guid: " + guid + " was found", 0);
                return objectDTO;
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "GetObjectDTOByGuid-Exception creating the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }

        }
        
        /// <summary>
        /// Chooses the t_object column that points at the parent: Package_ID for "Package" and
        /// ParentID for "Class". Any other value, including case variants such as "package", gives
        /// an empty string, so callers must pass one of these two exact words.
        /// </summary>
        private string GetQueyParameterForGetChildrenObjectsFromPackageDTO(String objectType) {

            String queyyParameter = "";

            if (objectType == "Package")  {
                queyyParameter = "Package_ID";
            } else if (objectType == "Class") {
                queyyParameter = "ParentID";
            }
            return queyyParameter;
        }
        /*
        * Method:  GetChildrenObjectsFromPackageDTO
        * Description:  This method calls the subsequent functions to create a objectDTO and then add it to the objectDTO list. 
        *                 The objectType parameter is to restrict the parent children means that is a package pr is a class.
        */

        public List<ObjectDTO> GetChildrenObjectsFromPackageDTO(String objectType, String parentGuid, int parentId, IDbConnection connection)
        {

            // Lists t_object rows whose Package_ID (objectType "Package") or ParentID (objectType
            // "Class") equals parentId, one level deep, each marked with parentGuid. Package_ID
            // maps null to 0 here. An empty list means no children, and null means reading failed.
            cm.logger.log("DEBUG", " Start GetChildrenObjectsFromPackageDTO", 0);

            //Se declara la Lista que será retornada y la query a ser dada
            List<ObjectDTO> listOfObjects = new List<ObjectDTO>();

            string queyyParameter = GetQueyParameterForGetChildrenObjectsFromPackageDTO(objectType);

            // Example: objectType "Class" and parentId 42 produce SELECT * FROM t_object WHERE
            // ParentID= 42.
            String query = "SELECT * FROM t_object WHERE " + queyyParameter + "= " + parentId.ToString();

            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        ObjectDTO objectDTO = new ObjectDTO
                        {
                            Object_ID = dr["Object_ID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Object_ID"]),
                            Object_Type = dr["Object_Type"] as string,
                            Diagram_ID = dr["Diagram_ID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Diagram_ID"]) : null,
                            Name = dr["Name"] as string,
                            Alias = dr["Alias"] as string,
                            Author = dr["Author"] as string,
                            Version = dr["Version"] as string,
                            Note = dr["Note"] as string,
                            Package_ID = dr["Package_ID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Package_ID"]),
                            Stereotype = dr["Stereotype"] as string,
                            NType = dr["NType"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["NType"]) : null,
                            Complexity = dr["Complexity"] as string,
                            Effort = dr["Effort"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Effort"]) : null,
                            Style = dr["Style"] as string,
                            Backcolor = dr["Backcolor"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Backcolor"]) : null,
                            BorderStyle = dr["BorderStyle"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["BorderStyle"]) : null,
                            BorderWidth = dr["BorderWidth"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["BorderWidth"]) : null,
                            Fontcolor = dr["Fontcolor"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Fontcolor"]) : null,
                            Bordercolor = dr["Bordercolor"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Bordercolor"]) : null,
                            CreatedDate = dr["CreatedDate"] as DateTime?,
                            ModifiedDate = dr["ModifiedDate"] as DateTime?,
                            Status = dr["Status"] as string,
                            Abstract = dr["Abstract"] as string,
                            Tagged = dr["Tagged"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Tagged"]) : null,
                            PDATA1 = dr["PDATA1"] as string,
                            PDATA2 = dr["PDATA2"] as string,
                            PDATA3 = dr["PDATA3"] as string,
                            PDATA4 = dr["PDATA4"] as string,
                            PDATA5 = dr["PDATA5"] as string,
                            Concurrency = dr["Concurrency"] as string,
                            Visibility = dr["Visibility"] as string,
                            Persistence = dr["Persistence"] as string,
                            Cardinality = dr["Cardinality"] as string,
                            GenType = dr["GenType"] as string,
                            GenFile = dr["GenFile"] as string,
                            Header1 = dr["Header1"] as string,
                            Header2 = dr["Header2"] as string,
                            Phase = dr["Phase"] as string,
                            Scope = dr["Scope"] as string,
                            GenOption = dr["GenOption"] as string,
                            GenLinks = dr["GenLinks"] as string,
                            Classifier = dr["Classifier"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Classifier"]) : null,
                            ea_guid = dr["ea_guid"] as string,
                            ParentID = dr["ParentID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["ParentID"]) : null,
                            Parent_guid = parentGuid,
                            RunState = dr["RunState"] as string,
                            Classifier_guid = dr["Classifier_guid"] as string,
                            TPos = dr["TPos"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["TPos"]) : null,
                            IsRoot = dr["IsRoot"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsRoot"]),
                            IsLeaf = dr["IsLeaf"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsLeaf"]),
                            IsSpec = dr["IsSpec"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsSpec"]),
                            IsActive = dr["IsActive"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsActive"]),
                            StateFlags = dr["StateFlags"] as string,
                            PackageFlags = dr["PackageFlags"] as string,
                            Multiplicity = dr["Multiplicity"] as string,
                            StyleEx = dr["StyleEx"] as string,
                            EventFlags = dr["EventFlags"] as string,
                            ActionFlags = dr["ActionFlags"] as string
                        };
                        listOfObjects.Add(objectDTO);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetChildrenObjectsFromPackageDTO: close datareader", 0);
                cm.logger.log("DEBUG", $"GetChildrenObjectsFromPackageDTO: {listOfObjects.Count} objects children were found for package with guid {parentGuid}", 0);
                return listOfObjects;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetChildrenObjectsFromPackageDTO: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }

        }

        public string GetGuidFromObjectId(Int32 objectId, IDbConnection connection)
        {

            // Returns the ea_guid of objectId. Gives "" when no row matches, and null when the
            // stored guid is null or an error occurs. Several readers call it to stamp child rows
            // with their owner's guid.
            cm.logger.log("DEBUG", "Start GetGuidFromObjectId", 0);

            try
            {
                String guid = "";

                String query = "SELECT ea_guid FROM t_object WHERE Object_ID = " + objectId.ToString();

                IDataReader dr = dbm.ExecuteQuery(connection, query);

                if (dr != null)
                {
                    while (dr.Read())
                    {
                        guid = dr["ea_guid"] as string;
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetGuidFromObjectId: Close datareader", 0);

                cm.logger.log("DEBUG", $"GetGuidFromObjectId: guid: {guid} was found for ObjectID {objectId}", 0);
                return guid;
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "GetGuidFromObjectId-Exception creating the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public string GetColumnAttributeFromTable(String tableName, String columnAttributeToFind, String filterAttributeType, String filterAttributeValue, IDbConnection connection)
        {
            // Generic single-value lookup: SELECT columnAttributeToFind FROM tableName WHERE
            // filterAttributeType = 'filterAttributeValue', returning the last row's value. The
            // filter value is always quoted, including numeric ids passed as text. Null comes back
            // when no row matches, when the value is a database null, when the column is not text
            // (because of the as string cast), or when an error occurs before any row is read.
            cm.logger.log("DEBUG", "Start GetColumnAttributeFromTable", 0);
            String columnAttributeResult = null;

            try
            {
                String query = "SELECT " + columnAttributeToFind + " FROM " + tableName + " WHERE " + filterAttributeType + " = '" + filterAttributeValue + "'";

                IDataReader dr = dbm.ExecuteQuery(connection, query);

                if (dr != null)
                {
                    while (dr.Read())
                    {
                        columnAttributeResult = dr[columnAttributeToFind] as string;
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetColumnAttributeFromTable: Close datareader", 0);

                cm.logger.log("DEBUG", "GetColumnAttributeFromTable: " + columnAttributeToFind + ": " + columnAttributeResult + " was found for " + filterAttributeType + " : " + filterAttributeValue, 0);

            }
            catch (Exception ex)
            {
                logger.log("ERROR", "GetColumnAttributeFromTable-Exception creating the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
            }
            return columnAttributeResult;
        }

        public int GetNumberChildrenDiagramsForPackageDTO(String eaGuid, IDbConnection connection)
        {
            // Counts t_diagram rows whose Package_ID is the package resolved from eaGuid. An
            // unknown guid resolves to id 0, so the count is then taken for Package_ID 0. On an
            // error the result stays 0.
            cm.logger.log("DEBUG", "Start GetNumberChildDiagramsForPackageDTO", 0);

            int numberChildrenDiagram = 0;

            try
            {
                int packageId = GetPackageIdFromEAGuid(eaGuid, connection);

                String query = "SELECT count(*) numberChildDiagrams FROM t_diagram WHERE Package_ID = " + packageId.ToString();

                IDataReader dr = dbm.ExecuteQuery(connection, query);

                if (dr != null)
                {
                    while (dr.Read())
                    {
                        numberChildrenDiagram = System.Convert.ToInt32(dr["numberChildDiagrams"]);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetNumberChildDiagramsForPackageDTO: Close datareader", 0);

                cm.logger.log("DEBUG", $"GetNumberChildDiagramsForPackageDTO: {numberChildrenDiagram} child diagrams were found for Package_ID: {packageId}", 0);
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "GetNumberChildDiagramsForPackageDTO-Exception creating the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
            }

            return numberChildrenDiagram;
        }


        public List<DiagramDTO> GetChildrenDiagramDTOsForPackageDTO(String packageGuid, int packageId, int parentId, IDbConnection connection)
        {
            // Lists diagrams whose Package_ID equals packageId and whose ParentID equals parentId,
            // tagging each with packageGuid. The list is declared outside the try and returned
            // after the catch, so an error yields the rows read so far instead of null.
            cm.logger.log("DEBUG", "Start GetChildrenDiagramsDTOForPackageDTO", 0);

            List<DiagramDTO> listOfDiagramDTOt = new List<DiagramDTO>();

            try
            {
                String query = "SELECT * FROM t_diagram WHERE Package_ID = " + packageId.ToString() + " AND ParentID = " + parentId.ToString();

                IDataReader dr = dbm.ExecuteQuery(connection, query);

                if (dr != null)
                {
                    while (dr.Read())
                    {
                        DiagramDTO diagramDTO = new DiagramDTO
                        {
                            Diagram_ID = dr["Diagram_ID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Diagram_ID"]),
                            Package_ID = dr["Package_ID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Package_ID"]) : null,
                            ParentID = dr["ParentID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["ParentID"]) : null,
                            ParentGuid = packageGuid,
                            Diagram_Type = dr["Diagram_Type"] as string,
                            Name = dr["Name"] as string,
                            Version = dr["Version"] as string,
                            Author = dr["Author"] as string,
                            ShowDetails = dr["ShowDetails"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["ShowDetails"]) : null,
                            Notes = dr["Notes"] as string,
                            Stereotype = dr["Stereotype"] as string,
                            AttPub = dr["AttPub"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["AttPub"]),
                            AttPri = dr["AttPri"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["AttPri"]),
                            AttPro = dr["AttPro"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["AttPro"]),
                            Orientation = dr["Orientation"] as string,
                            cx = dr["cx"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["cx"]) : null,
                            cy = dr["cy"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["cy"]) : null,
                            Scale = dr["Scale"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Scale"]) : null,
                            CreatedDate = dr["CreatedDate"] as DateTime?,
                            ModifiedDate = dr["ModifiedDate"] as DateTime?,
                            HTMLPath = dr["HTMLPath"] as string,
                            ShowForeign = dr["ShowForeign"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["ShowForeign"]),
                            ShowBorder = dr["ShowBorder"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["ShowBorder"]),
                            ShowPackageContents = dr["ShowPackageContents"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["ShowPackageContents"]),
                            PDATA = dr["PDATA"] as string,
                            Locked = dr["Locked"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Locked"]),
                            ea_guid = dr["ea_guid"] as string,
                            TPos = dr["TPos"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["TPos"]) : null,
                            Swimlanes = dr["Swimlanes"] as string,
                            StyleEx = dr["StyleEx"] as string
                        };
                        listOfDiagramDTOt.Add(diagramDTO);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetChildrenDiagramsDTOForPackageDTO: Close datareader", 0);

                cm.logger.log("DEBUG", $"GetChildrenDiagramsDTOForPackageDTO: {listOfDiagramDTOt.Count} diagrams childres were found for Package_ID: {packageId}", 0);
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "GetChildrenDiagramsDTOForPackageDTO-Exception creating the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
            }

            return listOfDiagramDTOt;
        }


        public List<DiagramObjectsDTO> GetTdiagramObjects(int diagramID, IDbConnection connection)
        {
            // Returns the t_diagramobjects rows of diagramID, with each rectangle coordinate and
            // the sequence kept nullable. Returns null when reading fails.
            cm.logger.log("DEBUG", " Start GetTdiagramObjects", 0);

            //Se declara la Lista que será retornada y la query a ser dada
            List<DiagramObjectsDTO> listTdiagramObjects = new List<DiagramObjectsDTO>();

            String query = "SELECT * FROM t_diagramobjects WHERE Diagram_ID = " + diagramID.ToString();

            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        DiagramObjectsDTO tDiagramObjectDTO = new DiagramObjectsDTO
                        {
                            Object_ID = dr["Object_ID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Object_ID"]) : null,
                            Diagram_ID = dr["Diagram_ID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Diagram_ID"]) : null,
                            RectTop = dr["RectTop"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["RectTop"]) : null,
                            RectLeft = dr["RectLeft"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["RectLeft"]) : null,
                            RectRight = dr["RectRight"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["RectRight"]) : null,
                            RectBottom = dr["RectBottom"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["RectBottom"]) : null,
                            Sequence = dr["Sequence"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Sequence"]) : null,
                            ObjectStyle = dr["ObjectStyle"] as string,
                            Instance_ID = dr["Instance_ID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Instance_ID"])
                        };
                        listTdiagramObjects.Add(tDiagramObjectDTO);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetTdiagramObjects: close datareader", 0);
                cm.logger.log("DEBUG", $"GetTdiagramObjects: {listTdiagramObjects.Count} diagramObjects children were found for diagram with diagramID {diagramID}", 0);
                return listTdiagramObjects;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetTdiagramObjects: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<XRefDTO> GetXrefRegister(String clientGuid, IDbConnection connection)
        {
            // Returns the t_xref rows whose Client column equals clientGuid, with every column
            // mapped as a string. Returns an empty list when none match and null when reading
            // fails.
            cm.logger.log("DEBUG", " Start GetXrefRegister", 0);
            //Se declara la Lista que será retornada y la query a ser dada
            List<XRefDTO> listXrefDTO = new List<XRefDTO>();

            String query = "SELECT * FROM t_xref WHERE Client = @clientGuid";
            var parameters = new Dictionary<string, object>
            {
                { "@clientGuid", clientGuid }
            };

            IDataReader dr = dbm.ExecuteQueryWithParams(connection, query, parameters);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        XRefDTO xRefDTO = new XRefDTO
                        {
                            XrefID = dr["XrefID"] as string,
                            Name = dr["Name"] as string,
                            Type = dr["Type"] as string,
                            Visibility = dr["Visibility"] as string,
                            Namespace = dr["Namespace"] as string,
                            Requirement = dr["Requirement"] as string,
                            Constraint = dr["Constraint"] as string,
                            Behavior = dr["Behavior"] as string,
                            Partition = dr["Partition"] as string,
                            Description = dr["Description"] as string,
                            Client = dr["Client"] as string,
                            Supplier = dr["Supplier"] as string,
                            Link = dr["Link"] as string
                        };
                        listXrefDTO.Add(xRefDTO);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetXrefRegister: close datareader", 0);
                cm.logger.log("DEBUG", $"GetXrefRegister: {listXrefDTO.Count + 1} were found for client: {clientGuid}", 0);
                return listXrefDTO;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetXrefRegister: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<ObjectPropertiesDTO> GetTobjectsProperties(int objectID, IDbConnection connection)
        {
            // Returns the t_objectproperties rows of objectID, with parent_guid set to the
            // object's guid. The guid lookup runs before the main reader opens, on the same
            // connection, so two readers are never open on it together.
            cm.logger.log("DEBUG", " Start GetTobjectsProperties", 0);
            //Se declara la Lista que será retornada y la query a ser dada
            List<ObjectPropertiesDTO> listTobjectPropertiesDTO = new List<ObjectPropertiesDTO>();

            String query = "SELECT * FROM t_objectproperties WHERE Object_ID = " + objectID.ToString();
            String guidFromObject = GetGuidFromObjectId(objectID, connection);
            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        // Object_ID uses an as int? cast, which yields null if the provider
                        // returns the column as any type other than a boxed int.
                        ObjectPropertiesDTO objectPropertiesDTO = new ObjectPropertiesDTO
                        {
                            PropertyID = System.Convert.ToInt32(dr["PropertyID"]),
                            Object_ID = dr["Object_ID"] as int?,
                            Property = dr["Property"] as string,
                            Value = dr["Value"] as string,
                            Notes = dr["Notes"] as string,
                            ea_guid = dr["ea_guid"] as string,
                            parent_guid = guidFromObject
                        };
                        listTobjectPropertiesDTO.Add(objectPropertiesDTO);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetTobjectsProperties: close datareader", 0);
                cm.logger.log("DEBUG", $"GetTobjectsProperties: {listTobjectPropertiesDTO.Count + 1} were found for element with object_ID: {objectID}", 0);
                return listTobjectPropertiesDTO;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetTobjectsProperties: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }
        public List<ObjectFilesDTO> GetTobjectFiles(int objectID, IDbConnection connection)
        {
            // Returns the t_objectfiles rows of objectID, stamping each with the object's guid
            // fetched before the reader opens. FileSize and FileDate use as string, so they are
            // null if the provider returns them as another type.
            cm.logger.log("DEBUG", " Start GetTobjectFiles", 0);
            //Se declara la Lista que será retornada y la query a ser dada
            List<ObjectFilesDTO> listTobjectFilesDTO = new List<ObjectFilesDTO>();

            String query = "SELECT * FROM t_objectfiles WHERE Object_ID = " + objectID.ToString();
            String guidFromObject = GetGuidFromObjectId(objectID, connection);
            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        ObjectFilesDTO objectFilesDTO = new ObjectFilesDTO
                        {
                            Object_ID = System.Convert.ToInt32(dr["Object_ID"]),
                            FileName = dr["FileName"] as string,
                            Type = dr["Type"] as string,
                            Note = dr["Note"] as string,
                            FileSize = dr["FileSize"] as string,
                            FileDate = dr["FileDate"] as string,
                            Object_ea_guid = guidFromObject
                        };
                        listTobjectFilesDTO.Add(objectFilesDTO);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetTobjectFiles: close datareader", 0);
                cm.logger.log("DEBUG", $"GetTobjectFiles: {listTobjectFilesDTO.Count + 1} were found for element with object_ID: {objectID}", 0);
                return listTobjectFilesDTO;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetTobjectFiles: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public String GetTxrefClientsIfExist(String clientGuid, IDbConnection connection)
        {
            // Returns clientGuid when at least one t_xref row has it as Client, and null
            // otherwise, so it works as an existence test that hands the input back. Errors also
            // give null, so a missing client and a failure look the same.
            cm.logger.log("DEBUG", " Start GetTxrefClientsIfExist", 0);
            String stringReturned = null;
            String query = "SELECT * FROM t_xref WHERE Client = @clientGuid";
            var parameters = new Dictionary<string, object>
            {
                { "@clientGuid", clientGuid }
            };

            try
            {
                IDataReader dr = dbm.ExecuteQueryWithParams(connection, query, parameters);

                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        stringReturned = clientGuid;
                        cm.logger.log("DEBUG", "GetTxrefClientsIfExist: Client " + clientGuid + " exist in t_xref", 0);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetTxrefClientsIfExist: close datareader", 0);
                return stringReturned;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetTxrefClientsIfExist: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<ObjectResourceDTO> GetTobjectsResources(int objectID, IDbConnection connection)
        {
            // Returns the t_objectresource rows of objectID. Nulls map to 0, 0.0 or null depending
            // on the column, and parent_guid is set from the object's guid read before the reader
            // opens. PercentComplete goes through ToInt16, so it must fit in a 16-bit integer.
            cm.logger.log("DEBUG", " Start GetTobjectsResources", 0);
            //Se declara la Lista que será retornada y la query a ser dada
            List<ObjectResourceDTO> listObjectResource = new List<ObjectResourceDTO>();

            String query = "SELECT * FROM t_objectresource WHERE Object_ID = " + objectID.ToString();
            String guidFromObject = GetGuidFromObjectId(objectID, connection);
            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        ObjectResourceDTO objectResourceDTO = new ObjectResourceDTO
                        {
                            Object_ID = dr["Object_ID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Object_ID"]),
                            Resource = dr["Resource"] as string,
                            Role = dr["Role"] as string,
                            Time = dr["Time"] == DBNull.Value ? 0.0 : System.Convert.ToDouble(dr["Time"]),
                            PercentComplete = dr["PercentComplete"] != DBNull.Value ? System.Convert.ToInt16(dr["PercentComplete"]) : 0,
                            Notes = dr["Notes"] as string,
                            DateStart = dr["DateStart"] as DateTime?,
                            DateEnd = dr["DateEnd"] as DateTime?,
                            History = dr["History"] as string,
                            ExpectedHours = dr["ExpectedHours"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["ExpectedHours"]) : null,
                            ActualHours = dr["ActualHours"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["ActualHours"]) : null,
                            parent_guid = guidFromObject
                        };
                        listObjectResource.Add(objectResourceDTO);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetTobjectsResources: close datareader", 0);
                cm.logger.log("DEBUG", $"GetTobjectsResources: {listObjectResource.Count + 1} were found for element with object_ID: {objectID}", 0);
                return listObjectResource;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetTobjectsResources: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<ObjectRequiresDTO> GetTobjectRequires(int objectID, IDbConnection connection)
        {
            // Returns the t_objectrequires rows of objectID, each stamped with the owning object's
            // guid fetched before the reader opens.
            cm.logger.log("DEBUG", " Start GetTobjectRequires", 0);
            //Se declara la Lista que será retornada y la query a ser dada
            List<ObjectRequiresDTO> listTobjectRequiresDTO = new List<ObjectRequiresDTO>();

            String query = "SELECT * FROM t_objectrequires WHERE Object_ID = " + objectID.ToString();
            String guidFromObject = GetGuidFromObjectId(objectID, connection);
            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        ObjectRequiresDTO objectRequiresDTO = new ObjectRequiresDTO
                        {
                            ReqID = System.Convert.ToInt32(dr["ReqID"]),
                            Object_ID = dr["Object_ID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Object_ID"]),
                            Requirement = dr["Requirement"] as string,
                            ReqType = dr["ReqType"] as string,
                            Status = dr["Status"] as string,
                            Notes = dr["Notes"] as string,
                            Stability = dr["Stability"] as string,
                            Difficulty = dr["Difficulty"] as string,
                            Priority = dr["Priority"] as string,
                            LastUpdate = dr["LastUpdate"] as DateTime?,
                            Object_ea_guid = guidFromObject
                        };
                        listTobjectRequiresDTO.Add(objectRequiresDTO);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetTobjectRequires: close datareader", 0);
                cm.logger.log("DEBUG", $"GetTobjectRequires: {listTobjectRequiresDTO.Count + 1} were found for element with object_ID: {objectID}", 0);
                return listTobjectRequiresDTO;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetTobjectRequires: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<AttributeDTO> GetTattributes(int objectID, IDbConnection connection)
        {
            // Returns the t_attribute rows of objectID as AttributeDTOs, with parent_guid set to
            // the owning object's guid. The attribute's own ID defaults to 0 for null, while
            // Object_ID, flags, bounds and sizes stay nullable.
            cm.logger.log("DEBUG", " Start GetTattributes", 0);

            List<AttributeDTO> listTattributes = new List<AttributeDTO>();

            String query = "SELECT * FROM t_attribute WHERE Object_ID = " + objectID.ToString();
            String guidFromObject = GetGuidFromObjectId(objectID, connection);
            IDataReader dr = dbm.ExecuteQuery(connection, query);
            try
            {
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        AttributeDTO attributeDTO = new AttributeDTO
                        {
                            Object_ID = dr["Object_ID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Object_ID"]) : null,
                            Name = dr["Name"] as string,
                            Scope = dr["Scope"] as string,
                            Stereotype = dr["Stereotype"] as string,
                            Containment = dr["Containment"] as string,
                            IsStatic = dr["IsStatic"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["IsStatic"]) : null,
                            IsCollection = dr["IsCollection"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["IsCollection"]) : null,
                            IsOrdered = dr["IsOrdered"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["IsOrdered"]) : null,
                            AllowDuplicates = dr["AllowDuplicates"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["AllowDuplicates"]) : null,
                            LowerBound = dr["LowerBound"] as string,
                            UpperBound = dr["UpperBound"] as string,
                            Container = dr["Container"] as string,
                            Notes = dr["Notes"] as string,
                            Derived = dr["Derived"] as string,
                            ID = dr["ID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["ID"]),
                            Pos = dr["Pos"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Pos"]) : null,
                            GenOption = dr["GenOption"] as string,
                            Length = dr["Length"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Length"]) : null,
                            Precision = dr["Precision"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Precision"]) : null,
                            Scale = dr["Scale"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Scale"]) : null,
                            Const = dr["Const"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Const"]) : null,
                            Style = dr["Style"] as string,
                            Classifier = dr["Classifier"] as string,
                            Default = dr["Default"] as string,
                            Type = dr["Type"] as string,
                            ea_guid = dr["ea_guid"] as string,
                            StyleEx = dr["StyleEx"] as string,
                            parent_guid = guidFromObject
                        };
                        listTattributes.Add(attributeDTO);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetTattributes: close datareader", 0);
                cm.logger.log("DEBUG", $"GetTattributes: {listTattributes.Count + 1} were found for element with object_ID: {objectID}", 0);
                return listTattributes;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetTattributes: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<AttributeTagDTO> GetTattributeTag(int iD, string attributeGuid, IDbConnection connection)
        {
            // Returns the t_attributetag rows whose ElementID equals iD and copies attributeGuid
            // onto each. The guid is supplied by the caller, not looked up here.
            cm.logger.log("DEBUG", " Start GetTattributeTag", 0);
            List<AttributeTagDTO> listAttributeTag = new List<AttributeTagDTO>();

            String query = "SELECT * FROM t_attributetag WHERE ElementID = " + iD.ToString();
            IDataReader dr = dbm.ExecuteQuery(connection, query);
            try
            {
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        AttributeTagDTO attributeTagDTO = new AttributeTagDTO
                        {
                            PropertyID = System.Convert.ToInt32(dr["PropertyID"]),
                            ElementID = dr["ElementID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["ElementID"]) : null,
                            Property = dr["Property"] as string,
                            VALUE = dr["VALUE"] as string,
                            NOTES = dr["NOTES"] as string,
                            ea_guid = dr["ea_guid"] as string,
                            attribute_guid = attributeGuid
                        };
                        listAttributeTag.Add(attributeTagDTO);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetTattributeTag: close datareader", 0);
                cm.logger.log("DEBUG", $"GetTattributeTag: {listAttributeTag.Count + 1} were found for attribute with ea_guid: {attributeGuid}", 0);
                return listAttributeTag;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetTattributeTag: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<OperationDTO> GetToperations(int objectID, IDbConnection connection)
        {
            // Returns the t_operation rows of objectID, with parent_guid set to the owner's guid.
            // Pure, IsRoot, IsLeaf and IsQuery default to 0 for null, while Pos and Const stay
            // nullable.
            cm.logger.log("DEBUG", " Start GetToperations", 0);

            List<OperationDTO> listTOperations = new List<OperationDTO>();

            String query = "SELECT * FROM t_operation WHERE Object_ID = " + objectID.ToString();
            String guidFromObject = GetGuidFromObjectId(objectID, connection);
            IDataReader dr = dbm.ExecuteQuery(connection, query);
            try
            {
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        OperationDTO operationDTO = new OperationDTO
                        {
                            OperationID = dr["OperationID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["OperationID"]),
                            Object_ID = dr["Object_ID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Object_ID"]) : null,
                            Name = dr["Name"] as string,
                            Scope = dr["Scope"] as string,
                            Type = dr["Type"] as string,
                            ReturnArray = dr["ReturnArray"] as string,
                            Stereotype = dr["Stereotype"] as string,
                            IsStatic = dr["IsStatic"] as string,
                            Concurrency = dr["Concurrency"] as string,
                            Notes = dr["Notes"] as string,
                            Behaviour = dr["Behaviour"] as string,
                            Abstract = dr["Abstract"] as string,
                            GenOption = dr["GenOption"] as string,
                            Synchronized = dr["Synchronized"] as string,
                            Pos = dr["Pos"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Pos"]) : null,
                            Const = dr["Const"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Const"]) : null,
                            Style = dr["Style"] as string,
                            Pure = dr["Pure"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Pure"]),
                            Throws = dr["Throws"] as string,
                            Classifier = dr["Classifier"] as string,
                            Code = dr["Code"] as string,
                            IsRoot = dr["IsRoot"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsRoot"]),
                            IsLeaf = dr["IsLeaf"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsLeaf"]),
                            IsQuery = dr["IsQuery"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsQuery"]),
                            StateFlags = dr["StateFlags"] as string,
                            ea_guid = dr["ea_guid"] as string,
                            StyleEx = dr["StyleEx"] as string,
                            parent_guid = guidFromObject
                        };
                        listTOperations.Add(operationDTO);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetToperations: close datareader", 0);
                cm.logger.log("DEBUG", $"GetToperations: {listTOperations.Count + 1} were found for element with object_ID: {objectID}", 0);
                return listTOperations;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetToperations: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<OperationTagDTO> GetToperationTag(int elementID, string operationGuid, IDbConnection connection)
        {
            // Returns the t_operationtag rows whose ElementID equals elementID, copying
            // operationGuid onto each. ElementID defaults to 0 for null.
            cm.logger.log("DEBUG", " Start GetToperationTag", 0);

            List<OperationTagDTO> listTOperationTagDTO = new List<OperationTagDTO>();

            String query = "SELECT * FROM t_operationtag WHERE ElementID = " + elementID.ToString();
            IDataReader dr = dbm.ExecuteQuery(connection, query);
            try
            {
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        OperationTagDTO operationTagDTO = new OperationTagDTO
                        {
                            PropertyID = System.Convert.ToInt32(dr["PropertyID"]),
                            ElementID = dr["ElementID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["ElementID"]),
                            Property = dr["Property"] as string,
                            VALUE = dr["VALUE"] as string,
                            NOTES = dr["NOTES"] as string,
                            ea_guid = dr["ea_guid"] as string,
                            operation_guid = operationGuid
                        };
                        listTOperationTagDTO.Add(operationTagDTO);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetToperationTag: close datareader", 0);
                cm.logger.log("DEBUG", $"GetToperationTag: {listTOperationTagDTO.Count + 1} were found for operation with ea_guid: {operationGuid}", 0);
                return listTOperationTagDTO;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetToperationTag: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<OperationParamsDTO> GetToperationParams(int elementID, string operationGuid, IDbConnection connection)
        {
            // Returns the t_operationparams rows whose OperationID equals elementID, each stamped
            // with operationGuid. Pos defaults to 0 for null.
            cm.logger.log("DEBUG", " Start GetToperationParams", 0);

            List<OperationParamsDTO> listOperationsParamsDTO = new List<OperationParamsDTO>();

            String query = "SELECT * FROM t_operationparams WHERE OperationID = " + elementID.ToString();
            IDataReader dr = dbm.ExecuteQuery(connection, query);
            try
            {
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        OperationParamsDTO operationParamsDTO = new OperationParamsDTO
                        {
                            OperationID = System.Convert.ToInt32(dr["OperationID"]),
                            Name = dr["Name"] as string,
                            Type = dr["Type"] as string,
                            Default = dr["Default"] as string,
                            Notes = dr["Notes"] as string,
                            Pos = dr["Pos"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Pos"]),
                            Const = System.Convert.ToInt32(dr["Const"]),
                            Style = dr["Style"] as string,
                            Kind = dr["Kind"] as string,
                            Classifier = dr["Classifier"] as string,
                            ea_guid = dr["ea_guid"] as string,
                            StyleEx = dr["StyleEx"] as string,
                            operation_guid = operationGuid
                        };
                        listOperationsParamsDTO.Add(operationParamsDTO);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetToperationParams: close datareader", 0);
                cm.logger.log("DEBUG", $"GetToperationParams: {listOperationsParamsDTO.Count + 1} were found for operation with ea_guid: {operationGuid}", 0);
                return listOperationsParamsDTO;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetToperationParams: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<ConnectorDTO> GetConnectorsForObject(int objectId, IDbConnection connection)
        {
            // Collects the connectors around objectId over two hops and returns each Connector_ID
            // once. The guids of each connector's start and end objects are resolved through a
            // second connection. Returns an empty list when nothing matches and null on any
            // exception.
            cm.logger.log("DEBUG", " Start GetConnectorsForObject", 0);
            //Se declara la Lista que será retornada y la query a ser dada
            List<ConnectorDTO> listConnectorDTO = new List<ConnectorDTO>();

            // HashSet temporal para evitar duplicados
            HashSet<int> idConnectors = new HashSet<int>();

            // The first SELECT takes the connectors touching objectId; the second takes every
            // connector that shares an endpoint with one of those. Example: connectors 1 (A–B), 2
            // (B–C) and 3 (C–D), queried for A. The first part gives 1; the second gives 1 and 2.
            // Connector 3 is not reached. UNION ALL keeps the duplicate 1, which the HashSet below
            // removes.
            string query = "SELECT connected_objects.* " +
                           "FROM (SELECT * " +
                           "      FROM t_connector " +
                             $"    WHERE Start_Object_ID = {objectId} " +
                           $"    OR End_Object_ID = {objectId} " +
                           "      UNION ALL " +
                           "      SELECT t2.* " +
                           "      FROM t_connector t1 " +
                           "      JOIN t_connector t2 " +
                           "      ON t2.Start_Object_ID = t1.Start_Object_ID " +
                           "         OR t2.Start_Object_ID = t1.End_Object_ID " +
                           "         OR t2.End_Object_ID = t1.Start_Object_ID " +
                           "         OR t2.End_Object_ID = t1.End_Object_ID " +
                          $" WHERE t1.Start_Object_ID = {objectId} " +
                          $" OR t1.End_Object_ID = {objectId}" +
                           ") connected_objects";

            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    // A second connection is opened because GetGuidFromObjectId runs its own
                    // reader for each row while dr is still open on connection. It is closed after
                    // the loop.
                    IDbConnection secondConnection = dbm.GetDatabaseConnection(cm.DB_CONNECTION_STRING);

                    while (dr.Read())
                    {

                        // A null id maps to 0 and is skipped along with ids already seen. No
                        // connector without an id reaches the result, and the first row read for
                        // each id is the one kept.
                        int idConnector = dr["Connector_ID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Connector_ID"]);

                        //Si el id del conector es 0 o ya se encuentra en el conjunto, continuar con la siguiente iteración.
                        if (idConnector == 0 || idConnectors.Contains(idConnector))
                        {
                            continue;
                        }
                        else
                        {
                            // Si el conector aún no ha sido procesado, agregar su ID al conjunto de conectores únicos.
                            idConnectors.Add(idConnector);
                            // Both endpoint ids are needed as ints for the guid lookups below.
                            // They are converted without a null check, so they must be present in
                            // every row.
                            int startObjectId = System.Convert.ToInt32(dr["Start_Object_ID"]);
                            int endObjectId = System.Convert.ToInt32(dr["End_Object_ID"]);

                            // Crear un objeto ConnectorDTO y asignarle valores desde la fila actual del resultado.
                            // Se realizan asignaciones condicionales dependiendo de si el valor es DBNull.
                            ConnectorDTO connectorDTO = new ConnectorDTO
                            {
                                Connector_ID = idConnector,
                                Name = dr["Name"] as string,
                                Direction = dr["Direction"] as string,
                                Notes = dr["Notes"] as string,
                                Connector_Type = dr["Connector_Type"] as string,
                                SubType = dr["SubType"] as string,
                                SourceCard = dr["SourceCard"] as string,
                                SourceAccess = dr["SourceAccess"] as string,
                                SourceElement = dr["SourceElement"] as string,
                                DestCard = dr["DestCard"] as string,
                                DestAccess = dr["DestAccess"] as string,
                                DestElement = dr["DestElement"] as string,
                                SourceRole = dr["SourceRole"] as string,
                                SourceRoleType = dr["SourceRoleType"] as string,
                                SourceRoleNote = dr["SourceRoleNote"] as string,
                                SourceContainment = dr["SourceContainment"] as string,
                                SourceIsAggregate = dr["SourceIsAggregate"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["SourceIsAggregate"]),
                                SourceIsOrdered = dr["SourceIsOrdered"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["SourceIsOrdered"]),
                                SourceQualifier = dr["SourceQualifier"] as string,
                                DestRole = dr["DestRole"] as string,
                                DestRoleType = dr["DestRoleType"] as string,
                                DestRoleNote = dr["DestRoleNote"] as string,
                                DestContainment = dr["DestContainment"] as string,
                                DestIsAggregate = dr["DestIsAggregate"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["DestIsAggregate"]) : null,
                                DestIsOrdered = dr["DestIsOrdered"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["DestIsOrdered"]) : null,
                                DestQualifier = dr["DestQualifier"] as string,
                                Start_Object_ID = startObjectId,
                                End_Object_ID = endObjectId,
                                Top_Start_Label = dr["Top_Start_Label"] as string,
                                Top_Mid_Label = dr["Top_Mid_Label"] as string,
                                Top_End_Label = dr["Top_End_Label"] as string,
                                Btm_Start_Label = dr["Btm_Start_Label"] as string,
                                Btm_Mid_Label = dr["Btm_Mid_Label"] as string,
                                Btm_End_Label = dr["Btm_End_Label"] as string,
                                Start_Edge = dr["Start_Edge"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Start_Edge"]) : null,
                                End_Edge = dr["End_Edge"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["End_Edge"]) : null,
                                PtStartX = dr["PtStartX"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["PtStartX"]) : null,
                                PtStartY = dr["PtStartY"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["PtStartY"]) : null,
                                PtEndX = dr["PtEndX"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["PtEndX"]) : null,
                                PtEndY = dr["PtEndY"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["PtEndY"]) : null,
                                SeqNo = dr["SeqNo"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["SeqNo"]) : null,
                                HeadStyle = dr["HeadStyle"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["HeadStyle"]) : null,
                                LineStyle = dr["LineStyle"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["LineStyle"]) : null,
                                RouteStyle = dr["RouteStyle"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["RouteStyle"]) : null,
                                IsBold = dr["IsBold"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["IsBold"]) : null,
                                LineColor = dr["LineColor"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["LineColor"]) : null,
                                Stereotype = dr["Stereotype"] as string,
                                VirtualInheritance = dr["VirtualInheritance"] as string,
                                LinkAccess = dr["LinkAccess"] as string,
                                PDATA1 = dr["PDATA1"] as string,
                                PDATA2 = dr["PDATA2"] as string,
                                PDATA3 = dr["PDATA3"] as string,
                                PDATA4 = dr["PDATA4"] as string,
                                PDATA5 = dr["PDATA5"] as string,
                                DiagramID = dr["DiagramID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["DiagramID"]) : null,
                                ea_guid = dr["ea_guid"] as string,
                                SourceConstraint = dr["SourceConstraint"] as string,
                                DestConstraint = dr["DestConstraint"] as string,
                                SourceIsNavigable = dr["SourceIsNavigable"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["SourceIsNavigable"]),
                                DestIsNavigable = dr["DestIsNavigable"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["DestIsNavigable"]),
                                IsRoot = dr["IsRoot"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsRoot"]),
                                IsLeaf = dr["IsLeaf"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsLeaf"]),
                                IsSpec = dr["IsSpec"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsSpec"]),
                                PDATA = dr["PDATA"] as string,
                                SourceChangeable = dr["SourceChangeable"] as string,
                                DestChangeable = dr["DestChangeable"] as string,
                                SourceTS = dr["SourceTS"] as string,
                                DestTS = dr["DestTS"] as string,
                                StateFlags = dr["StateFlags"] as string,
                                ActionFlags = dr["ActionFlags"] as string,
                                IsSignal = dr["IsSignal"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsSignal"]),
                                IsStimulus = dr["IsStimulus"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsStimulus"]),
                                DispatchAction = dr["DispatchAction"] as string,
                                Target2 = dr["Target2"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Target2"]) : null,
                                StyleEx = dr["StyleEx"] as string,
                                SourceStereotype = dr["SourceStereotype"] as string,
                                DestStereotype = dr["DestStereotype"] as string,
                                SourceStyle = dr["SourceStyle"] as string,
                                DestStyle = dr["DestStyle"] as string,
                                EventFlags = dr["EventFlags"] as string,
                                Start_ea_guid = GetGuidFromObjectId(startObjectId, secondConnection),
                                End_ea_guid = GetGuidFromObjectId(endObjectId, secondConnection)
                            };
                            listConnectorDTO.Add(connectorDTO);
                        }
                    }
                    secondConnection.Close();
                    cm.logger.log("DEBUG", "GetConnectorsForObject: close temporal connection", 0);
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetConnectorsForObject: close datareader", 0);
                cm.logger.log("DEBUG", $"GetConnectorsForObject: {listConnectorDTO.Count} unique relations found for object_ID : {objectId}", 0);
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetConnectorsForObject Exception: " + ex.Message + " | " + ex.StackTrace, 0);
                return null;
            }

            return listConnectorDTO;
        }

        public HashSet<ConnectorDTO> GetConnectorsForPackage(List<ObjectDTO> objectList, IDbConnection connection)
        {
            // Merges the connectors of every object in objectList into one set.
            // ConnectorDTOComparer treats connectors with the same Connector_ID as equal, so a
            // connector reached from two objects appears once, and the copy seen first is kept. A
            // null list from GetConnectorsForObject makes UnionWith throw, and the method then
            // returns null.
            cm.logger.log("DEBUG", " Start GetConnectorsForPackage", 0);

            //Se crea el HashSet
            HashSet<ConnectorDTO> uniqueConnectors = new HashSet<ConnectorDTO>(new ConnectorDTOComparer());

            try
            {
                //Se recorre la lista
                foreach (ObjectDTO element in objectList)
                {
                    //Se utiliza la funcion GetConnectorsForObject para devolver la lista de conectores de cada objeto involucrado.
                    List<ConnectorDTO> connectorsForElement = GetConnectorsForObject(element.Object_ID, connection);
                    //Se adiciona la lista de conectores que retorna con la lista ya existente.
                    uniqueConnectors.UnionWith(connectorsForElement);
                }
                cm.logger.log("DEBUG", $"GetConnectorsForPackage: {uniqueConnectors.Count} connectors were found", 0);
                return uniqueConnectors;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetConnectorsForPackage: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }
        //Función que compara los connectorDTO retornadoʼs para evaluar que no se retornen valores duplicados

        public class ConnectorDTOComparer : IEqualityComparer<ConnectorDTO>
        {
            /// <summary>
            /// The same reference, including two nulls, is equal, and exactly one null is unequal.
            /// Otherwise only Connector_ID decides, so two DTOs that differ in other fields still
            /// count as one connector.
            /// </summary>
            public bool Equals(ConnectorDTO x, ConnectorDTO y)
            {
                if (ReferenceEquals(x, y))
                    return true;

                if (x == null || y == null)
                    return false;

                return x.Connector_ID == y.Connector_ID;
            }

            public int GetHashCode(ConnectorDTO obj)
            {
                // Hashes only Connector_ID, matching Equals, so connectors that compare equal
                // always produce the same hash and collapse to one set entry.
                return obj.Connector_ID.GetHashCode();
            }
        }

        public List<DiagramLinksDTO> GetDiagramLinks(int diagramID, IDbConnection connection)
        {
            // Returns the t_diagramlinks rows of diagramID. For each row, the diagram's guid and
            // the connector's guid are resolved with GetColumnAttributeFromTable on a second
            // connection, since dr stays open on the main one. The diagram guid depends only on
            // diagramID, so it is the same for every row.
            cm.logger.log("DEBUG", " Start GetDiagramLinks", 0);
            //Se declara la Lista que será retornada y la query a ser dada
            List<DiagramLinksDTO> listDiagramLinksDTO = new List<DiagramLinksDTO>();

            String query = "SELECT * FROM t_diagramlinks WHERE DiagramID = " + diagramID.ToString();
            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    IDbConnection secundConnection = dbm.GetDatabaseConnection(cm.DB_CONNECTION_STRING);
                    while (dr.Read())
                    {
                        // ConnectorID is converted to int first because the connector guid lookup
                        // needs it as text for its WHERE value.
                        int ConnectorID = System.Convert.ToInt32(dr["ConnectorID"]);
                        DiagramLinksDTO diagramLinksDTO = new DiagramLinksDTO
                        {
                            DiagramID = dr["DiagramID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["DiagramID"]) : null,
                            ConnectorID = dr["ConnectorID"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["ConnectorID"]) : null,
                            Geometry = dr["Geometry"] as string,
                            Style = dr["Style"] as string,
                            Hidden = dr["Hidden"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Hidden"]),
                            Path = dr["Path"] as string,
                            Instance_ID = dr["Instance_ID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Instance_ID"]),
                            Diagram_ea_guid = GetColumnAttributeFromTable("t_diagram", "ea_guid", "Diagram_ID", diagramID.ToString(), secundConnection),
                            Connector_ea_guid = GetColumnAttributeFromTable("t_connector", "ea_guid", "Connector_ID", ConnectorID.ToString(), secundConnection)
                        };
                        listDiagramLinksDTO.Add(diagramLinksDTO);
                    }
                    secundConnection.Close();
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetDiagramLinks: close datareader", 0);
                cm.logger.log("DEBUG", $"GetDiagramLinks: {listDiagramLinksDTO.Count + 1} were found for diagramLinks with diagramID: {diagramID}", 0);
                return listDiagramLinksDTO;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetDiagramLinks: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<ConnectorTagDTO> GetConnectorTag(int connectorID, IDbConnection connection)
        {
            // Returns the t_connectortag rows of connectorID. Each row gets the connector's guid,
            // looked up on a second connection while the main reader is open.
            cm.logger.log("DEBUG", " Start GetConnectorTag", 0);
            //Se declara la Lista que será retornada y la query a ser dada
            List<ConnectorTagDTO> listConnectorTagDTO = new List<ConnectorTagDTO>();

            String query = "SELECT * FROM t_connectortag WHERE ElementID = " + connectorID.ToString();
            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    IDbConnection secundConnection = dbm.GetDatabaseConnection(cm.DB_CONNECTION_STRING);
                    while (dr.Read())
                    {
                        ConnectorTagDTO connectorTagDTO = new ConnectorTagDTO
                        {
                            PropertyID = dr["PropertyID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["PropertyID"]),
                            ElementID = dr["ElementID"] as int?,
                            Property = dr["Property"] as string,
                            VALUE = dr["VALUE"] as string,
                            NOTES = dr["NOTES"] as string,
                            ea_guid = dr["ea_guid"] as string,
                            Element_ea_guid = GetColumnAttributeFromTable("t_connector", "ea_guid", "Connector_ID", connectorID.ToString(), secundConnection)
                        };
                        listConnectorTagDTO.Add(connectorTagDTO);
                    }
                    secundConnection.Close();
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetConnectorTag: close datareader", 0);
                cm.logger.log("DEBUG", $"GetConnectorTag: {listConnectorTagDTO.Count + 1} were found for diagramLinks with connectorID: {connectorID}", 0);
                return listConnectorTagDTO;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetConnectorTag: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<TaggedValueDTO> GetTaggedValue(string connectorGuid, IDbConnection connection)
        {
            // Returns the t_taggedvalue rows whose ElementID, a text column here, equals
            // connectorGuid. Every field is read as a string, including PropertyID.
            cm.logger.log("DEBUG", " Start GetTaggedValue", 0);
            //Se declara la Lista que será retornada y la query a ser dada
            List<TaggedValueDTO> listTaggedValueDTO = new List<TaggedValueDTO>();

            String query = "SELECT * FROM t_taggedvalue WHERE ElementID = @connectorGuid";
            var parameters = new Dictionary<string, object>
            {
                { "@connectorGuid", connectorGuid }
            };

            IDataReader dr = dbm.ExecuteQueryWithParams(connection, query, parameters);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        TaggedValueDTO taggedValueDTO = new TaggedValueDTO
                        {
                            PropertyID = dr["PropertyID"] as string,
                            ElementID = dr["ElementID"] as string,
                            BaseClass = dr["BaseClass"] as string,
                            TagValue = dr["TagValue"] as string,
                            Notes = dr["Notes"] as string
                        };
                        listTaggedValueDTO.Add(taggedValueDTO);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetTaggedValue: close datareader", 0);
                cm.logger.log("DEBUG", $"GetTaggedValue: {listTaggedValueDTO.Count + 1} were found for connector with guid: {connectorGuid}", 0);
                return listTaggedValueDTO;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetTaggedValue: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<ObjectScenariosDTO> GetObjectScenarios(int objectID, IDbConnection connection)
        {
            // Returns the t_objectscenarios rows of objectID. EValue is read with GetDouble, which
            // needs a non-null floating-point column. The object's guid is looked up for each row
            // on a second connection.
            cm.logger.log("DEBUG", " Start GetObjectScenarios", 0);
            //Se declara la Lista que será retornada y la query a ser dada
            List<ObjectScenariosDTO> listObjectScenariosDTO = new List<ObjectScenariosDTO>();

            String query = "SELECT * FROM t_objectscenarios WHERE Object_ID = " + objectID.ToString();
            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    IDbConnection secundConnection = dbm.GetDatabaseConnection(cm.DB_CONNECTION_STRING);
                    while (dr.Read())
                    {

                        ObjectScenariosDTO objectScenariosDTO = new ObjectScenariosDTO
                        {
                            Object_ID = dr["Object_ID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Object_ID"]),
                            Scenario = dr["Scenario"] as string,
                            ScenarioType = dr["ScenarioType"] as string,
                            EValue = dr.GetDouble(dr.GetOrdinal("EValue")),
                            Notes = dr["Notes"] as string,
                            XMLContent = dr["XMLContent"] as string,
                            ea_guid = dr["ea_guid"] as string,
                            Object_ea_guid = GetColumnAttributeFromTable("t_object", "ea_guid", "Object_ID", objectID.ToString(), secundConnection)
                        };
                        listObjectScenariosDTO.Add(objectScenariosDTO);
                    }
                    secundConnection.Close();
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetObjectScenarios: close datareader", 0);
                cm.logger.log("DEBUG", $"GetObjectScenarios: {listObjectScenariosDTO.Count + 1} were found for object with Object_ID: {objectID}", 0);
                return listObjectScenariosDTO;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetObjectScenarios: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<ObjectConstraintDTO> GetObjectConstraint(int objectID, IDbConnection connection)
        {
            // Returns the t_objectconstraint rows of objectID, with Weight defaulting to 0.0 for
            // null. The object's guid is looked up for each row on a second connection.
            cm.logger.log("DEBUG", " Start GetObjectConstraint", 0);
            //Se declara la Lista que será retornada y la query a ser dada
            List<ObjectConstraintDTO> listObjectConstraintDTO = new List<ObjectConstraintDTO>();

            String query = "SELECT * FROM t_objectconstraint WHERE Object_ID = " + objectID.ToString();
            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    IDbConnection secundConnection = dbm.GetDatabaseConnection(cm.DB_CONNECTION_STRING);
                    while (dr.Read())
                    {

                        ObjectConstraintDTO objectConstraintDTO = new ObjectConstraintDTO
                        {
                            Object_ID = dr["Object_ID"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["Object_ID"]),
                            Constraint = dr["Constraint"] as string,
                            ConstraintType = dr["ConstraintType"] as string,
                            Weight = dr["Weight"] == DBNull.Value ? 0.0 : System.Convert.ToDouble(dr["Weight"]),
                            Notes = dr["Notes"] as string,
                            Status = dr["Status"] as string,
                            Object_ea_guid = GetColumnAttributeFromTable("t_object", "ea_guid", "Object_ID", objectID.ToString(), secundConnection)
                        };
                        listObjectConstraintDTO.Add(objectConstraintDTO);
                    }
                    secundConnection.Close();
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetObjectConstraint: close datareader", 0);
                cm.logger.log("DEBUG", $"GetObjectConstraint: {listObjectConstraintDTO.Count + 1} were found for object with Object_ID: {objectID}", 0);
                return listObjectConstraintDTO;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetObjectConstraint: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<DocumentDTO> GetDocumentTable(string objectGuid, IDbConnection connection)
        {
            // Returns the t_document rows whose ElementID equals objectGuid. Each row includes its
            // BinContent blob when that column is not null.
            cm.logger.log("DEBUG", " Start GetDocumentTable", 0);
            //Se declara la Lista que será retornada y la query a ser dada
            List<DocumentDTO> listDocumentDTO = new List<DocumentDTO>();

            String query = "SELECT * FROM t_document WHERE ElementID = @objectGuid";
            var parameters = new Dictionary<string, object>
            {
                { "@objectGuid", objectGuid }
            };
            IDataReader dr = dbm.ExecuteQueryWithParams(connection, query, parameters);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {

                    while (dr.Read())
                    {
                        byte[] data = null;
                        // The ordinal is fetched once per row and reused for the null check and
                        // both GetBytes calls below.
                        int colIndex = dr.GetOrdinal("BinContent");

                        DocumentDTO documentDTO = new DocumentDTO
                        {
                            DocID = dr["DocID"] as string,
                            DocName = dr["DocName"] as string,
                            Notes = dr["Notes"] as string,
                            Style = dr["Style"] as string,
                            ElementID = dr["ElementID"] as string,
                            ElementType = dr["ElementType"] as string,
                            StrContent = dr["StrContent"] as string,
                            DocType = dr["DocType"] as string,
                            Author = dr["Author"] as string,
                            Version = dr["Version"] as string,
                            IsActive = dr["IsActive"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["IsActive"]) : null,
                            Sequence = dr["Sequence"] != DBNull.Value ? (int?)System.Convert.ToInt32(dr["Sequence"]) : null,
                            DocDate = dr["DocDate"] as DateTime?
                        };

                        if (!dr.IsDBNull(colIndex))
                        {
                            // GetBytes with a null buffer returns the total length, and the second
                            // call copies the whole blob from offset 0. Example: a 1024-byte blob
                            // gives size 1024, a 1024-byte array, and one copy that fills it. A
                            // null blob leaves BinContent unset.
                            long size = dr.GetBytes(colIndex, 0, null, 0, 0);
                            data = new byte[size];
                            dr.GetBytes(colIndex, 0, data, 0, (int)size);
                            documentDTO.BinContent = data;
                        }

                        listDocumentDTO.Add(documentDTO);
                    }
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetDocumentTable: close datareader", 0);
                cm.logger.log("DEBUG", $"GetDocumentTable: {listDocumentDTO.Count + 1} were found for object with ea_guid: {objectGuid}", 0);
                return listDocumentDTO;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetDocumentTable: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<ObjectProblemsDTO> GetObjectProblemsTable(int objectId, IDbConnection connection)
        {
            // Returns the t_objectproblems rows of objectId, with the object's guid looked up for
            // each row on a second connection. Date columns use as DateTime?, so they are null for
            // a value of another type.
            cm.logger.log("DEBUG", " Start GetObjectProblemsTable", 0);
            //Se declara la Lista que será retornada y la query a ser dada
            List<ObjectProblemsDTO> listObjectdProblemsDTO = new List<ObjectProblemsDTO>();

            String query = "SELECT * FROM t_objectproblems WHERE Object_ID = " + objectId.ToString();
            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    IDbConnection secundConnection = dbm.GetDatabaseConnection(cm.DB_CONNECTION_STRING);
                    while (dr.Read())
                    {
                        ObjectProblemsDTO objectProblemsDTO = new ObjectProblemsDTO
                        {
                            Object_ID = System.Convert.ToInt32(dr["Object_ID"]),
                            Problem = dr["Problem"] as string,
                            ProblemType = dr["ProblemType"] as string,
                            DateReported = dr["DateReported"] as DateTime?,
                            Status = dr["Status"] as string,
                            ProblemNotes = dr["ProblemNotes"] as string,
                            ReportedBy = dr["ReportedBy"] as string,
                            ResolvedBy = dr["ResolvedBy"] as string,
                            DateResolved = dr["DateResolved"] as DateTime?,
                            Version = dr["Version"] as string,
                            ResolverNotes = dr["ResolverNotes"] as string,
                            Priority = dr["Priority"] as string,
                            Severity = dr["Severity"] as string,
                            Object_ea_guid = GetColumnAttributeFromTable("t_object", "ea_guid", "Object_ID", objectId.ToString(), secundConnection)
                        };
                        listObjectdProblemsDTO.Add(objectProblemsDTO);
                    }
                    secundConnection.Close();
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetObjectProblemsTable: close datareader", 0);
                cm.logger.log("DEBUG", $"GetObjectProblemsTable: {listObjectdProblemsDTO.Count + 1} were found for object with Object_ID: {objectId}", 0);
                return listObjectdProblemsDTO;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetObjectProblemsTable: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<ObjectTestsDTO> GetObjectTestTable(int objectId, IDbConnection connection)
        {
            // Returns the t_objecttests rows of objectId. Object_ID and TestClass are converted
            // without null checks, and the object's guid is looked up for each row on a second
            // connection.
            cm.logger.log("DEBUG", " Start GetObjectTestTable", 0);
            //Se declara la Lista que será retornada y la query a ser dada
            List<ObjectTestsDTO> listObjectTestTable = new List<ObjectTestsDTO>();

            String query = "SELECT * FROM t_objecttests WHERE Object_ID = " + objectId.ToString();
            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    IDbConnection secundConnection = dbm.GetDatabaseConnection(cm.DB_CONNECTION_STRING);
                    while (dr.Read())
                    {
                        ObjectTestsDTO objectTestsDTO = new ObjectTestsDTO
                        {
                            Object_ID = System.Convert.ToInt32(dr["Object_ID"]),
                            Test = dr["Test"] as string,
                            TestClass = System.Convert.ToInt32(dr["TestClass"]),
                            TestType = dr["TestType"] as string,
                            Notes = dr["Notes"] as string,
                            InputData = dr["InputData"] as string,
                            AcceptanceCriteria = dr["AcceptanceCriteria"] as string,
                            Status = dr["Status"] as string,
                            DateRun = dr["DateRun"] as DateTime?,
                            Results = dr["Results"] as string,
                            RunBy = dr["RunBy"] as string,
                            CheckBy = dr["CheckBy"] as string,
                            Object_ea_guid = GetColumnAttributeFromTable("t_object", "ea_guid", "Object_ID", objectId.ToString(), secundConnection)
                        };
                        listObjectTestTable.Add(objectTestsDTO);
                    }
                    secundConnection.Close();
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetObjectTestTable: close datareader", 0);
                cm.logger.log("DEBUG", $"GetObjectTestTable: {listObjectTestTable.Count + 1} were found for object with Object_ID: {objectId}", 0);
                return listObjectTestTable;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetObjectTestTable: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public List<ConnectorConstraintDTO> GetConnectorConstraintTable(int connectorId, IDbConnection connection)
        {
            // Returns the t_connectorconstraint rows of connectorId. Each row gets the connector's
            // guid, looked up on a second connection while the main reader is open.
            cm.logger.log("DEBUG", " Start GetConnectorConstraintTable", 0);
            //Se declara la Lista que será retornada y la query a ser dada
            List<ConnectorConstraintDTO> listConnectorConstraintTable = new List<ConnectorConstraintDTO>();

            String query = "SELECT * FROM t_connectorconstraint WHERE ConnectorID = " + connectorId.ToString();
            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                //Se recorre la lista y se realizan las validaciones correspondientes.
                if (dr != null)
                {
                    IDbConnection secundConnection = dbm.GetDatabaseConnection(cm.DB_CONNECTION_STRING);
                    while (dr.Read())
                    {
                        ConnectorConstraintDTO connectorConstraintDTO = new ConnectorConstraintDTO
                        {
                            ConnectorID = System.Convert.ToInt32(dr["ConnectorID"]),
                            Constraint = dr["Constraint"] as string,
                            ConstraintType = dr["ConstraintType"] as string,
                            Notes = dr["Notes"] as string,
                            Connector_ea_guid = GetColumnAttributeFromTable("t_connector", "ea_guid", "Connector_ID", connectorId.ToString(), secundConnection)
                        };
                        listConnectorConstraintTable.Add(connectorConstraintDTO);
                    }
                    secundConnection.Close();
                }
                dr.Close();
                cm.logger.log("DEBUG", "GetConnectorConstraintTable: close datareader", 0);
                cm.logger.log("DEBUG", $"GetConnectorConstraintTable: {listConnectorConstraintTable.Count + 1} were found for object with ConnectorID: {connectorId}", 0);
                return listConnectorConstraintTable;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetConnectorConstraintTable: Exception : " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        /*
        //METHODS FOR USERS AND GROUPS
        */

        /*
        Función que obtiene los usuarios de EA.
        */
        public Dictionary<string, SecUserDTO> GetEAUsers(IDbConnection connection)
        {
            // Loads all of t_secuser into a dictionary keyed by trimmed UserLogin and compared
            // case-insensitively, so " Admin " and "admin" are the same key. Two logins equal
            // under that rule make Add throw, and the method returns null, as it does for any read
            // error. Text fields are trimmed with null turned into "", while UserID and Password
            // are taken as stored.
            cm.logger.log("DEBUG", " Start GetEAUsers", 0);

            // Inicialización del diccionario con comparador case-insensitive
            Dictionary<string, SecUserDTO> dicTSecUser = new Dictionary<string, SecUserDTO>(StringComparer.OrdinalIgnoreCase);
            String query = "SELECT * FROM t_secuser";

            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        SecUserDTO tSecUserDTO = new SecUserDTO
                        {
                            // Se recupera el valor, se aplica Trim y se maneja si es null.
                            UserID = dr["UserID"] as string,
                            UserLogin = (dr["UserLogin"] as string)?.Trim() ?? string.Empty,
                            FirstName = (dr["FirstName"] as string)?.Trim() ?? string.Empty,
                            Surname = (dr["Surname"] as string)?.Trim() ?? string.Empty,
                            Department = (dr["Department"] as string)?.Trim() ?? string.Empty,
                            Password = dr["Password"] as string
                        };

                        dicTSecUser.Add(tSecUserDTO.UserLogin, tSecUserDTO);
                    }
                }

                dr.Close();

                cm.logger.log("DEBUG", "GetEAUsers: close datareader", 0);
                cm.logger.log("INFO", $"GetEAUsers: {dicTSecUser.Count} users were found", 0);
                return dicTSecUser;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetEAUsers: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        /*
        Función que obtiene los grupos de EA.
        */
        public Dictionary<string, SecGroupDTO> GetEAGroups(IDbConnection connection)
        {
            // Loads all of t_secgroup into a dictionary keyed by trimmed GroupName and compared
            // case-insensitively. A duplicate name under that comparison, or any read error,
            // returns null instead of a dictionary.
            cm.logger.log("DEBUG", " Start GetEAGroups", 0);

            // Creación del diccionario con comparador Case-Insensitive
            Dictionary<string, SecGroupDTO> dicTGroup = new Dictionary<string, SecGroupDTO>(StringComparer.OrdinalIgnoreCase);
            String query = "SELECT * FROM t_secgroup";

            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        SecGroupDTO tgroupDTO = new SecGroupDTO
                        {
                            GroupID = dr["GroupID"] as string,
                            GroupName = (dr["GroupName"] as string)?.Trim() ?? string.Empty,
                            Description = (dr["Description"] as string)?.Trim() ?? string.Empty
                        };

                        dicTGroup.Add(tgroupDTO.GroupName, tgroupDTO);
                    }
                }

                dr.Close();
                cm.logger.log("DEBUG", "GetEAGroups: close datareader", 0);
                cm.logger.log("INFO", $"GetEAGroups: {dicTGroup.Count + 1} groups were found", 0);
                return dicTGroup;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetEAGroups: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
                return null;
            }
        }

        public string CreateUser(IDbConnection connection, Dictionary<string, object> newUser)
        {
            // Inserts a t_secuser row from newUser's Login, FirstName, SurName and Department
            // entries, with a capital N in SurName, and returns the generated UserID. The id uses
            // Guid format B, braces with lower-case hex, unlike the upper-case guids generated
            // elsewhere here. A missing key or a failed insert throws to the caller.
            cm.logger.log("DEBUG", " Start CreateUser", 0);

            string insertQuery = "INSERT INTO t_secuser (UserID, UserLogin, FirstName, Surname, Department) " +
                                 "VALUES (@UserID, @UserLogin, @FirstName, @Surname, @Department)";

            var parameters = new Dictionary<string, object>
            {
                { "@UserID",      Guid.NewGuid().ToString("B") },  // Generado en C#
                { "@UserLogin",   newUser["Login"] },
                { "@FirstName",   newUser["FirstName"] },
                { "@Surname",     newUser["SurName"] },
                { "@Department",  newUser["Department"] }
            };

            // Se ejecuta el insert como Dictionary: el UserID sera el id creado por nosotros
            dbm.ExecuteNonQueryWithParams(connection, insertQuery, parameters);

            cm.logger.log("INFO", $"The user '{newUser["Login"]}' was created successfully with UserID '{parameters["@UserID"]}'", 0);

            return parameters["@UserID"].ToString();
        }

        public void DeleteEAUsersByUserLogin(Dictionary<string, SecUserDTO> orpahnEaUsers, Dictionary<string, SecUserDTO> eaUsers, IDbConnection connection)
        {
            // Deletes from t_secuser every login that is a key of orpahnEaUsers, and removes the
            // same key from eaUsers so the caller's dictionary matches the table. The first
            // failure stops the loop: earlier deletions remain, and the error is only logged.
            cm.logger.log("DEBUG", " Start DeleteEAUsers", 0);
            try
            {
                int userRemoved = 0;
                foreach (var entry in orpahnEaUsers)
                {
                    string userLoginKey = entry.Key;

                    // Se elimina el usuario de la tabla t_secuser
                    string deleteUserQuery = "DELETE FROM t_secuser WHERE UserLogin = @EaUserLogin";
                    var dicToDeteteUser = new Dictionary<string, object>
                    {
                         { "@EaUserLogin", userLoginKey }
                    };

                    dbm.ExecuteNonQueryWithParams(connection, deleteUserQuery, dicToDeteteUser);

                    eaUsers.Remove(userLoginKey);
                    userRemoved++;
                    cm.logger.log("DEBUG", $"The user '{userLoginKey}' was deleted", 0);
                }
                cm.logger.log("INFO", $"Total number of users removed: {userRemoved}", 0);
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "DeleteEAUsers: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
            }
        }

        public HashSet<String> GetUsersInGroup(SecGroupDTO eaGroup, IDbConnection connection)
        {
            // Returns the UserIDs linked to eaGroup in t_secusergroup as a case-insensitive set,
            // so ids differing only in case count once. On an error the set read so far is
            // returned and the error is only logged.
            cm.logger.log("DEBUG", " Start GetUsersInGroup", 0);

            HashSet<String> setUserIdsInGroup = new HashSet<String>(StringComparer.OrdinalIgnoreCase);;

            String groupName = eaGroup.GroupName;
            String groupId = eaGroup.GroupID;

            try
            {
                String queryGet = "SELECT UserID FROM t_secusergroup WHERE GroupID = @groupId";

                var parameters = new Dictionary<string, object>
                    {
                        { "@groupId", groupId }
                    };

                using (IDataReader dr = dbm.ExecuteQueryWithParams(connection, queryGet, parameters))
                {
                    if (dr != null)
                    {
                        while (dr.Read())
                        {
                            String userId = dr["UserID"] as string;
                            setUserIdsInGroup.Add(userId);
                            cm.logger.log("DEBUG", $"Found user '{userId}' and group {groupId}'", 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetUsersInGroup: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
            }

            cm.logger.log("INFO", $"Found '{setUserIdsInGroup.Count}' users in group '{groupName}' with guid '{groupId}'", 0);
            return setUserIdsInGroup;
        }

        public bool RelationBtwUserAndGroupExist(string groupName, string groupId, String userId, IDbConnection connection)
        {
            // Reports whether t_secusergroup has a row for groupId and userId. The first row
            // returns true, and the using block disposes the reader on that early return.
            // groupName is used only in log messages. Errors yield false, the same as no relation.
            cm.logger.log("DEBUG", " Start RelationBtwUserAndGroupExist", 0);

            try
            {
                String query = "SELECT UserID FROM t_secusergroup WHERE GroupID = @groupId AND UserID = @userId";

                var parameters = new Dictionary<string, object>
                    {
                        { "@groupId", groupId },
                        { "@userId",  userId  }
                    };

                using (IDataReader dr = dbm.ExecuteQueryWithParams(connection, query, parameters))
                {
                    if (dr != null)
                    {
                        while (dr.Read())
                        {
                            String UserID = dr["UserID"] as string;
                            cm.logger.log("DEBUG", $"Found relationship between user '{userId}' and group '{groupName}' with groupId '{groupId}'", 0);
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "RelationBtwUserAndGroupExist: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]", 0);
            }

            cm.logger.log("DEBUG", $"No relationship was found between userId '{userId}' and group '{groupName}' with groupId '{groupId}'", 0);
            return false;
        }

        public void CreateRelationBtwUserAndGroup(SecGroupDTO eaGroup, SecUserDTO eaUser, IDbConnection connection)
        {
            // Inserts the membership row for the group's GroupID and the user's UserID without
            // checking for an existing one; RelationBtwUserAndGroupExist answers that question
            // beforehand. Errors are logged and rethrown with throw;, which keeps the original
            // stack trace.
            cm.logger.log("DEBUG", " Start CreateRelationBtwUserAndGroup", 0);

            String insertQuery = "INSERT INTO t_secusergroup (GroupID, UserID) VALUES (@GroupID, @UserID)";
            var parameters = new Dictionary<string, object>
            {
                { "@GroupID", eaGroup.GroupID },
                { "@UserID",  eaUser.UserID }
            };

            try
            {
                dbm.ExecuteNonQueryWithParams(connection, insertQuery, parameters);
                cm.logger.log("DEBUG", $"relationship created between User '{eaUser.UserLogin}' and Group '{eaGroup.GroupName}'", 0);
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "CreateRelationBtwUserAndGroup: creating relation between User " + eaUser.UserLogin + " and Group " + eaGroup.GroupName + ": " + ex.Message, 0);
                throw;
            }
        }

        public void DeleteRelationBtwUserAndGroup(SecGroupDTO eaGroup, SecUserDTO eaUser, IDbConnection connection)
        {
            // Deletes the membership row for this group and user. A missing row is not an error,
            // because the DELETE then simply affects nothing. Other errors are rethrown after
            // logging.
            cm.logger.log("DEBUG", " Start DeleteRelationBtwUserAndGroup", 0);

            String groupName = eaGroup.GroupName;
            String guidEAGroup = eaGroup.GroupID;
            String guidEAUser = eaUser.UserID;
            String userName = eaUser.UserLogin;
            String deleteQueryRelation = "DELETE FROM t_secusergroup WHERE GroupID = @GroupID AND UserID = @UserID";
            var parameters = new Dictionary<string, object>
            {
                { "@GroupID", guidEAGroup },
                { "@UserID",  guidEAUser }
            };

            try
            {
                cm.logger.log("DEBUG", $"Deleting relation: User {userName} from Group {groupName}", 0);
                dbm.ExecuteNonQueryWithParams(connection, deleteQueryRelation, parameters);
                cm.logger.log("DEBUG", "Relation deleted successfully (or did not exist).", 0);
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", $"DeleteRelationBtwUserAndGroup:Error deleting relation for User {userName} in Group {groupName}: " + ex.Message, 0);
                throw;
            }
        }

        public void RemoveAllUserPermissions(IDbConnection connection)
        {
            // Empties t_secuserpermission with an unconditional DELETE, removing every user's
            // individual permissions at once. Failures are rethrown after logging.
            cm.logger.log("DEBUG", " Start RemoveAllUserPermissions", 0);
            try
            {
                cm.logger.log("DEBUG", "Deleting all users permissions", 0);
                String deleteQueryAllUsersPermissions = "DELETE FROM t_secuserpermission";
                dbm.ExecuteNonQueryMethods(connection, deleteQueryAllUsersPermissions);
                cm.logger.log("INFO", "All users permissions were removed", 0);
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "RemoveAllUserPermissions: " + ex.Message, 0);
                throw;
            }
        }

        public void UpdateUser(SecUserDTO user, IDbConnection connection)
        {
            // Updates FirstName, Surname and Department of the t_secuser row matched by UserID,
            // binding null fields as DBNull. UserLogin is not changed. Errors are logged and not
            // rethrown.
            cm.logger.log("DEBUG", " Start UpdateUser", 0);

            string updateUserQuery = "UPDATE t_secuser SET FirstName = @FirstName, Surname = @Surname, Department = @Department " +
                                         "WHERE UserID = @UserID";

            var parameters = new Dictionary<string, object>
            {
                { "@FirstName",   (object)user.FirstName ?? DBNull.Value },
                { "@Surname",     (object)user.Surname ?? DBNull.Value },
                { "@Department",  (object)user.Department ?? DBNull.Value },
                { "@UserID",      user.UserID }
            };
            try
            {
                dbm.ExecuteNonQueryWithParams(connection, updateUserQuery, parameters);
                cm.logger.log("DEBUG", $"Usuario {user.UserLogin} actualizado correctamente en DB.", 0);
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", $"UpdateUser: Falló la actualización de {user.UserLogin}: " + ex.Message, 0);
            }
        }

        /* Se pasa el texto a minisculas y se eliminan los espacios al inicio y al final del texto.
        */
        public string Flatten(string text)
        {
            // Normalises text for comparison. Null, empty or whitespace-only input gives "".
            // Anything else is trimmed and lower-cased with the invariant culture, so "  Admin
            // Group " becomes "admin group".
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            // Unifica trim y cambio de caso en una sola operación hace TrimStart, TrimEnd y ToLowerInvariant en secuencia
            return text.Trim().ToLowerInvariant();
        }
    }
}
