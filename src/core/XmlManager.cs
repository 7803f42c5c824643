/*
 * Builds an XML snapshot of one package and everything beneath it, as a Package root holding Table
 * elements named after repository tables (t_package, t_object, t_connector and so on), each made
 * of Row and Column elements. GenerateSnapshotXml drives the run. It resolves the package, walks
 * its packages and objects, then passes the collected object, attribute, operation, diagram and
 * connector lists to per-table builders that query the ea field and turn each record into a Row.
 * Most rows end with an Extension element that pairs numeric ids with guids. Builders catch and
 * log their own exceptions, so most failures drop a row or cut a table short instead of aborting
 * the run.
 */
using PrileVan.model.dto;
using MySqlX.XDevAPI.Relational;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace PrileVan.core
{
    internal partial class XmlManager
    {
        /// <summary>
        /// Only its logger is used here. Every method writes DEBUG, INFO or ERROR lines through it,
        /// including on the error paths that return null.
        /// </summary>
        private readonly ConfigManager cm;
        /// <summary>
        /// Source of every record and every id-to-guid lookup. Each call forwards the connection
        /// the caller handed to GenerateSnapshotXml, so this class never opens or closes a
        /// connection itself, and the connection must stay usable for the whole run.
        /// </summary>
        private readonly EAManager ea;

        /// <summary>
        /// Both collaborators are stored as given and nothing is validated. A null manager only
        /// shows up later, as a NullReferenceException on the first log or query call.
        /// </summary>
        public XmlManager(ref ConfigManager cm, EAManager ea)
        {
            this.cm = cm;
            this.ea = ea;
        }

        /// <summary>
        /// Generate snapshot XML from Sparx EA model based on package guid
        /// and package name.
        /// </summary>
        /// <param name="packageGuid"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public XDocument GenerateSnapshotXml(string packageGuid, IDbConnection connection)
        {
            // This runs before the try block, so an exception thrown by the logger here reaches
            // the caller instead of becoming a null result like every failure inside the try.
            cm.logger.log("DEBUG", "Start GenerateSnapshotXml");

            // The result stays null until the document exists, and the catch resets it to null.
            // Callers therefore get either a document, possibly missing tables whose builders
            // failed, or null, never a half-thrown exception from the build steps.
            XDocument result = null;
            try
            {
                // If no package matches the guid and this yields null, the Name access on the next
                // statement throws, and the method returns null.
                PackageDTO packageDTO = ea.GetPackageDTOByGuid(packageGuid, connection);
                // Gathers every guid whose t_xref rows must be exported. Attributes, operations,
                // objects, diagrams and connectors each append to it as their sections are built,
                // and t_xref is written last from the combined list.
                List<string> clientsList = new List<string>();

                // The declaration fixes version 1.0, windows-1252 encoding and standalone "no". If
                // CreatePackageDTOElement returns null, the document has no root, the root.Add
                // calls below throw, and the whole method returns null.
                result = new XDocument(
                    new XDeclaration("1.0", "windows-1252", "no"),
                    CreatePackageDTOElement(packageDTO.Name, packageDTO.ea_guid));

                //Create the root of the xml document
                XElement root = result.Root;
                cm.logger.log("DEBUG", "GenerateSnapshotXml: XML document and root element were created");

                //Get the list of t_package DTOs objets and add as the first table of the xml -->
                var tpackageResult = CreateTPackageTable(packageDTO, connection);
                // t_package is added even when the package has no children, because it always
                // holds at least the starting package's own row. t_object is likewise added
                // unconditionally, unlike every later table.
                XElement tPackageTableXElement = tpackageResult.Item1;
                root.Add(tPackageTableXElement);
                cm.logger.log("INFO", "GenerateSnapshotXml: T_package Table XElement was added");

                //Get the list of t_object DTOs objets and add as the second table of the xml -->
                var tObjectResult = CreateTObjectTable(packageDTO, connection);
                // elementList is the flattened list of objects under the package, with the
                // package's own object appended last. Nearly every table that follows is driven by
                // it, so its contents decide what the snapshot covers.
                XElement tObjectTableXElement = tObjectResult.Item1;
                List<ObjectDTO> elementList = tObjectResult.Item2;
                root.Add(tObjectTableXElement);
                cm.logger.log("INFO", "GenerateSnapshotXml: T_object XElement was added");

                //Add t_objectresource table
                XElement tObjectResourceTableXElement = CreateTObjectResourceTable(elementList, connection);
                // Optional tables are added only when they received at least one row, so an empty
                // table element never appears in the output. The same check guards every table
                // from here on, except t_xref.
                if (tObjectResourceTableXElement.HasElements)
                {
                    root.Add(tObjectResourceTableXElement);
                    cm.logger.log("INFO", "GenerateSnapshotXml: T_objectresource XElement was added");
                }

                //Add t_attribute table
                var tAttributeXElementResult = CreateTattributeTable(elementList, connection);
                // The attribute list contains every attribute fetched, including any whose row
                // failed to build and was dropped. Tag and xref lookups below therefore still run
                // for those attributes.
                XElement tAttributeXElement = tAttributeXElementResult.Item1;
                List<AttributeDTO> attributeDTOsList = tAttributeXElementResult.Item2;
                // Attribute tags and attribute xrefs are looked up only inside this branch. If
                // every attribute row failed, the list may be non-empty, but both lookups are
                // still skipped because the table has no elements.
                if (tAttributeXElement.HasElements)
                {
                    root.Add(tAttributeXElement);
                    cm.logger.log("INFO", "GenerateSnapshotXml: t_attribute XElement was added");

                    //Add t_attributetag table
                    XElement tAttributeTagXElement = CreateTattributeTagTable(attributeDTOsList, connection);
                    if (tAttributeTagXElement.HasElements)
                    {
                        root.Add(tAttributeTagXElement);
                        cm.logger.log("INFO", "GenerateSnapshotXml: t_attributetag XElement was added");
                    }

                    //Clients for t_xref table --> From Attribute
                    List<String> xrefClientsList = GetListOfXrefClients(attributeDTOsList, connection);
                    // Attributes contribute xref clients only when t_attribute made it into the
                    // document. The same nesting applies to operations and connectors below.
                    if (xrefClientsList.Count > 0)
                    {
                        clientsList.AddRange(xrefClientsList);
                    }
                }

                //Add t_operation table
                var tOperationXElementResult = CreateToperationTable(elementList, connection);
                XElement tOperationXElement = tOperationXElementResult.Item1;
                List<OperationDTO> operationDTOsList = tOperationXElementResult.Item2;
                // Operation tags, parameters and xref clients depend on this branch in the same
                // way as the attribute ones. When no operation row was built, none of them is
                // queried.
                if (tOperationXElement.HasElements)
                {
                    root.Add(tOperationXElement);
                    cm.logger.log("INFO", "GenerateSnapshotXml: t_operation XElement was added");

                    //Add t_operationtag table
                    XElement tOperationTagXElement =  CreateToperationTagTable(operationDTOsList, connection);
                    if (tOperationTagXElement.HasElements)
                    {
                        root.Add(tOperationTagXElement);
                        cm.logger.log("INFO", "GenerateSnapshotXml: t_operationtag XElement was added");
                    }

                    //Add t_operationparams table
                    XElement tOperationParamsXElement = CreateToperationParamsTable(operationDTOsList, connection);
                    if (tOperationParamsXElement.HasElements)
                    {
                        root.Add(tOperationParamsXElement);
                        cm.logger.log("INFO", "GenerateSnapshotXml: t_operationparams XElement was added");
                    }

                    //Clients for t_xref table --> From Operations
                    List<String> xrefClientsList = GetListOfXrefClients(operationDTOsList, connection);
                    if (xrefClientsList.Count > 0)
                    {
                        clientsList.AddRange(xrefClientsList);
                    }
                }

                //Clients for t_xref table --> From objects
                List<String> xrefObjectClientsList = GetListOfXrefClients(elementList, connection);
                // Object xref clients come straight from elementList, whether or not any t_object
                // rows were built. This includes the package's own object, which
                // CreateTObjectTable appends last.
                if (xrefObjectClientsList.Count > 0)
                {
                    clientsList.AddRange(xrefObjectClientsList);
                }

                //Add t_objectscenario table
                XElement tObjectScenarioXElement = CreateTObjectScenariosTable(elementList, connection);
                // From here through t_objectrequires, each table costs one query per entry of
                // elementList. None of them feeds another, so their order only fixes where each
                // table appears in the document.
                if (tObjectScenarioXElement.HasElements)
                {
                    root.Add(tObjectScenarioXElement);
                    cm.logger.log("INFO", "GenerateSnapshotXml: t_objectscenarios XElement was added");
                }

                //Add t_objectconstraint table
                XElement tObjectConstraintXElement = CreateTConstraintTable(elementList, connection);
                if (tObjectConstraintXElement.HasElements)
                {
                    root.Add(tObjectConstraintXElement);
                    cm.logger.log("INFO", "GenerateSnapshotXml: t_objectconstraint XElement was added");
                }

                //Add t_objecttests table
                XElement tObjectTestsXElement = CreateTObjectTestsTable(elementList, connection);
                if (tObjectTestsXElement.HasElements)
                {
                    root.Add(tObjectTestsXElement);
                    cm.logger.log("INFO", "GenerateSnapshotXml: t_objecttests XElement was added");
                }

                //Add t_objectproblems table
                XElement tObjectsProblemsXElement = CreateTObjectProblemsTable(elementList, connection);
                if (tObjectsProblemsXElement.HasElements)
                {
                    root.Add(tObjectsProblemsXElement);
                    cm.logger.log("INFO", "GenerateSnapshotXml: t_objectproblems XElement was added");
                }

                //Add T_objectproperties table
                XElement tObjectsPropertiesXElement = CreateTObjectPropertiesTable(elementList, connection);
                if (tObjectsPropertiesXElement.HasElements)
                {
                    root.Add(tObjectsPropertiesXElement);
                    cm.logger.log("INFO", "GenerateSnapshotXml: T_objectproperties XElement was added");
                }

                //Add t_objectfiles table
                XElement tObjectsFilesXElement = CreateTObjectFilesTable(elementList, connection);
                if (tObjectsFilesXElement.HasElements)
                {
                    root.Add(tObjectsFilesXElement);
                    cm.logger.log("INFO", "GenerateSnapshotXml: t_objectfiles XElement was added");
                }

                //Add t_objectrequires table
                XElement tObjectRequiresXElement = CreateTObjectRequiresTable(elementList, connection);
                if (tObjectRequiresXElement.HasElements)
                {
                    root.Add(tObjectRequiresXElement);
                    cm.logger.log("INFO", "GenerateSnapshotXml: t_objectrequires XElement was added");
                }

                //Add t_diagram table
                var tDiagramXElementResult = CreateTDiagramTable(elementList, connection);
                XElement tDiagramXElement = tDiagramXElementResult.Item1;
                // The diagram list covers every package and object in elementList, in the order
                // the objects were visited. It drives the diagram objects and diagram links
                // tables.
                List<DiagramDTO> diagramDTOsList = tDiagramXElementResult.Item2;
                // Diagram objects, diagram links and diagram guids for t_xref are all handled
                // inside this branch, so with no diagram rows none of them is queried.
                if (tDiagramXElement.HasElements)
                {
                    root.Add(tDiagramXElement);
                    cm.logger.log("INFO", "GenerateSnapshotXml: T_diagram XElement was added");

                    //Add T_diagramobjects table
                    var tDiagramObjectsXElementResult = CreateTDiagramObjectsTable(diagramDTOsList, connection);
                    XElement tDiagramObjectsXElement = tDiagramObjectsXElementResult.Item1;
                    // These diagram guids join clientsList, so t_xref also exports references
                    // whose client is a diagram, alongside those of attributes, operations,
                    // objects and connectors.
                    List<String> diagramGuids = tDiagramObjectsXElementResult.Item2;
                    if (tDiagramObjectsXElement.HasElements)
                    {
                        root.Add(tDiagramObjectsXElement);
                        cm.logger.log("INFO", "GenerateSnapshotXml: T_diagramobjects XElement was added");
                    }

                    //Add t_diagramlinks table
                    XElement tDiagramLinksXElement = CreateTDiagramLinksTable(diagramDTOsList, connection);
                    if (tDiagramLinksXElement.HasElements)
                    {
                        root.Add(tDiagramLinksXElement);
                        cm.logger.log("INFO", "GenerateSnapshotXml: t_diagramlinks XElement was added");
                    }

                    //Diagram guids --> To link all connecor to diagram
                    clientsList.AddRange(diagramGuids);
                }

                //Add t_connectors table
                var tConnectorsXElementResult = CreateTConnectorTable(elementList, connection);
                XElement tConnectorXElement = tConnectorsXElementResult.Item1;
                // The connectors come back as a HashSet. The tag, tagged value, constraint and
                // xref builders below all iterate this same set, so their rows follow its
                // enumeration order.
                HashSet<ConnectorDTO> connectorDTOsList = tConnectorsXElementResult.Item2;
                // Connector tags, tagged values, constraints and connector xref clients are
                // gathered only when at least one connector row exists.
                if (tConnectorXElement.HasElements)
                {
                    root.Add(tConnectorXElement);
                    cm.logger.log("INFO", "GenerateSnapshotXml: T_connector XElement was added");

                    //Add t_connectortag table
                    XElement tConnectorTagXElement = CreateTConnectorTagTable(connectorDTOsList, connection);
                    if (tConnectorTagXElement.HasElements)
                    {
                        root.Add(tConnectorTagXElement);
                        cm.logger.log("INFO", "GenerateSnapshotXml: t_connectortag XElement was added");
                    }

                    //Add t_taggedvalue table
                    XElement tConnectorValueXElement = CreateTtaggedValueTable(connectorDTOsList, connection);
                    // Tagged values are gathered only for connectors, since this builder receives
                    // nothing but the connector set.
                    if (tConnectorValueXElement.HasElements)
                    {
                        root.Add(tConnectorValueXElement);
                        cm.logger.log("INFO", "GenerateSnapshotXml: t_taggedvalue XElement was added");
                    }

                    //Add t_connectorcinstraint table
                    XElement tConnectorConstraintXElement = CreateTconnectorConstraintTable(connectorDTOsList, connection);
                    if (tConnectorConstraintXElement.HasElements)
                    {
                        root.Add(tConnectorConstraintXElement);
                        cm.logger.log("INFO", "GenerateSnapshotXml: t_connectorconstraint XElement was added");
                    }

                    //Clients for t_xref table --> From Connectors
                    List<String> xrefClientsList = GetListOfXrefClients(connectorDTOsList, connection);
                    if (xrefClientsList.Count > 0)
                    {
                        clientsList.AddRange(xrefClientsList);
                    }

                }

                //Add t_documents table
                XElement tDocumentsXElement = CreateTDocumentTable(elementList, connection);
                // t_document rows are looked up by each object's guid rather than its numeric
                // Object_ID, unlike the other per-object tables.
                if (tDocumentsXElement.HasElements)
                {
                    root.Add(tDocumentsXElement);
                    cm.logger.log("INFO", "GenerateSnapshotXml: t_document XElement was added");
                }

                //Add T_xref table
                if (clientsList.Count > 0)
                {
                    // This runs last so that every earlier section has already contributed its
                    // guids. With no guids the t_xref table is omitted entirely, but once any guid
                    // was collected the table is added even if none of the guids yields a row.
                    XElement xrefTable = CreateTxrefTable(clientsList, connection);
                    root.Add(xrefTable);
                    cm.logger.log("INFO", "GenerateSnapshotXml: T_xref XElement was added");
                }
               

            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "GenerateSnapshotXml-Exception: " + e);
                // Any exception that reaches this catch discards the whole partial document. An
                // example is one thrown by the connector query that CreateTConnectorTable makes
                // outside its own try.
                result = null;
            }

           
            return result;
        }

        /// <summary>
        /// Function gets a list of guids of all objects that are on 
        /// objectList on which a cross reference (Xref) exists. This
        /// function will be used then to generate t_xref table.
        /// </summary>
        /// <param name="objectList"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        private List<String> GetListOfXrefClients(List<ObjectDTO> objectList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start GetListOfXrefClients-objectList");

            List<String> clientsList = new List<String>();
            try
            {

                // One lookup per object. A null answer means the object has no cross reference and
                // is skipped. Example: for objects A, B and C where only B has one, the result has
                // a single entry.
                foreach (ObjectDTO currentObject in objectList)
                {
                    //Get xref information
                    string result = ea.GetTxrefClientsIfExist(currentObject.ea_guid, connection);
                    if (result != null)
                    {
                        clientsList.Add(result);
                    }

                }


            }
            catch (Exception e)
            {
                // An exception ends the scan but keeps what was already collected. The caller
                // receives the clients found before the failure rather than an empty list.
                cm.logger.log("ERROR", "GetListOfXrefClients/objectList-Exception: " + e);
            }

            return clientsList;
        }

        /// <summary>
        /// Function gets a list of guids of all attributes that are on 
        /// attributeList on which a cross reference (Xref) exists. This
        /// function will be used then to generate t_xref table.
        /// </summary>
        /// <param name="attributeList"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        private List<String> GetListOfXrefClients(List<AttributeDTO> attributeList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start GetListOfXrefClients-attributteList");

            List<String> clientsList = new List<String>();
            try
            {

                // Same per-item lookup as the object overload, keyed by each attribute's guid. A
                // null answer is skipped, so attributes without cross references add nothing.
                foreach (AttributeDTO attributteDTO in attributeList)
                {
                    //Get xref information
                    string result = ea.GetTxrefClientsIfExist(attributteDTO.ea_guid, connection);
                    if (result != null)
                    {
                        clientsList.Add(result);
                    }

                }


            }
            catch (Exception e)
            {
                // A failure keeps the entries found so far. GenerateSnapshotXml appends whatever
                // comes back without knowing whether the scan finished.
                cm.logger.log("ERROR", "GetListOfXrefClients/attributteList-Exception: " + e);
            }

            return clientsList;
        }

        /// <summary>
        /// Function gets a list of guids of all operations that are on 
        /// operationList on which a cross reference (Xref) exists. This
        /// function will be used then to generate t_xref table.
        /// </summary>
        /// <param name="operationList"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        private List<String> GetListOfXrefClients(List<OperationDTO> operationList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start GetListOfXrefClients-operationList");

            List<String> clientsList = new List<String>();
            try
            {

                // Keyed by each operation's guid. Only non-null answers are kept, so the returned
                // count can be anywhere from zero to the number of operations.
                foreach (OperationDTO operationDTO in operationList)
                {
                    //Get xref information
                    string result = ea.GetTxrefClientsIfExist(operationDTO.ea_guid, connection);
                    if (result != null)
                    {
                        clientsList.Add(result);
                    }

                }


            }
            catch (Exception e)
            {
                // Partial results survive a failure here too, so t_xref may cover only the
                // operations scanned before the exception.
                cm.logger.log("ERROR", "GetListOfXrefClients/operationList-Exception: " + e);
            }

            return clientsList;
        }

        /// <summary>
        /// Function gets a list of guids of all connectors that are on 
        /// connectorsList a cross reference (Xref) exists. This
        /// function will be used then to generate t_xref table.
        /// </summary>
        /// <param name="connectorsList"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        private List<String> GetListOfXrefClients(HashSet<ConnectorDTO> connectorsList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start GetListOfXrefClients-connectorsList");

            List<String> clientsList = new List<String>();
            try
            {

                // Iterates the connector set in its enumeration order. Each connector's guid is
                // looked up, and a null answer is skipped as in the other overloads.
                foreach (ConnectorDTO connectorDTO in connectorsList)
                {
                    //Get xref information
                    string result = ea.GetTxrefClientsIfExist(connectorDTO.ea_guid, connection);
                    if (result != null)
                    {
                        clientsList.Add(result);
                    }

                }


            }
            catch (Exception e)
            {
                // As in the other overloads, the list built before the failure is returned rather
                // than discarded.
                cm.logger.log("ERROR", "GetListOfXrefClients/objectList-Exception: " + e);
            }

            return clientsList;
        }

        /// <summary>
        /// Function creates main Package XML element with attributes Name and guid.
        /// </summary>
        /// <param name="packageName"></param>
        /// <param name="packageGuid"></param>
        /// <returns></returns>
        private XElement CreatePackageDTOElement(string packageName, string packageGuid)
        {
            cm.logger.log("DEBUG", "Start CreatePackageDTOElement");
            try
            {
                // XAttribute rejects a null value, so a null package name or guid lands in the
                // catch and yields null instead of an element.
                return new XElement(
                    "Package",
                    new XAttribute("name", packageName),
                    new XAttribute("guid", packageGuid)
                );
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreatePackageDTOElement-Exception: " + e);
                return null;
            }

        }

        /// <summary>
        /// Function creates the t_package XML table with all t_package
        /// model data found based on model father package.
        /// </summary>
        /// <param name="fatherPackage"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        private (XElement, List<PackageDTO>) CreateTPackageTable(PackageDTO fatherPackage, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTPackageTable");

            XElement tablePackage = null;
            // Starts as an empty list, so the method returns an empty list rather than null if the
            // first child query fails.
            List<PackageDTO> childrenPackagesDTOs = new List<PackageDTO>();
            try
            {
                tablePackage = new XElement(
                "Table",
                new XAttribute("name", "t_package"));

                //List with all packages
                childrenPackagesDTOs = ea.GetChildrenPackagesFromPackageDTO(fatherPackage.ea_guid, fatherPackage.Package_ID, connection);

                //Add fatherPackage on t_Package table
                tablePackage.Add(CreateTPackageRow(fatherPackage));
                cm.logger.log("DEBUG", "CreateTPackageTable: Father t_package table element was added");

                // Walks the package tree breadth first, using a list that grows while it is
                // scanned. Example: the father has children A and B, and A has child C. The list
                // [A,B] becomes [A,B,C] at i=0, and rows come out as father, A, B, C.
                for (int i = 0; i < childrenPackagesDTOs.Count; i++)
                {
                    tablePackage.Add(CreateTPackageRow(childrenPackagesDTOs[i]));

                    //Childrem packages of current package
                    List<PackageDTO> childrenPackages = ea.GetChildrenPackagesFromPackageDTO(childrenPackagesDTOs[i].ea_guid, childrenPackagesDTOs[i].Package_ID, connection);
                    if (childrenPackages.Count > 0)
                    {
                        // Concat followed by ToList builds a new list that replaces the old one.
                        // Because the loop re-reads Count on every pass, the appended packages are
                        // visited later in this same loop and their own children are appended in
                        // turn.
                        childrenPackagesDTOs = childrenPackagesDTOs.Concat(childrenPackages).ToList();
                    }
                }

                // Count + 1 counts the father's row plus one row per descendant package. Any row
                // that failed and was dropped is still counted.
                cm.logger.log("INFO", String.Format("CreateTPackageTable: {0} rows elements were added to table t_package element", childrenPackagesDTOs.Count + 1));
            }
            catch (Exception e)
            {

                // After a failure, the rows already added stay in the table and the descendants
                // already found stay in the returned list.
                cm.logger.log("ERROR", "CreateTPackageTable-Exception: " + e);
            }
            return (tablePackage, childrenPackagesDTOs);
        }

        /// <summary>
        /// Function create a row XML element per package with their corresponding
        /// attributes and columns.
        /// </summary>
        /// <param name="package"></param>
        /// <returns></returns>
        private XElement CreateTPackageRow(PackageDTO package)
        {
            cm.logger.log("DEBUG", "Start CreateTPackageRow");
            try
            {
                // The parent guid is read up front because only the Extension uses it. The numeric
                // Parent_ID column is written separately from the DTO.
                string parentGuid = package.Parent_guid;
                XElement rowPackage = new XElement("Row");
                // Package_ID goes through CreateColumn, so this column is always written. Every
                // other field, including the converted bool and numeric ones, is passed to
                // AddColumnIfNotNull.
                rowPackage.Add(CreateColumn("Package_ID", package.Package_ID.ToString()));
                AddColumnIfNotNull(rowPackage, "Name", package.Name);
                AddColumnIfNotNull(rowPackage, "Parent_ID", package.Parent_ID);
                AddColumnIfNotNull(rowPackage, "CreatedDate", package.CreatedDate);
                AddColumnIfNotNull(rowPackage, "ModifiedDate", package.ModifiedDate);
                AddColumnIfNotNull(rowPackage, "Notes", package.Notes);
                AddColumnIfNotNull(rowPackage, "ea_guid", package.ea_guid);
                AddColumnIfNotNull(rowPackage, "XMLPath", package.XMLPath);
                AddColumnIfNotNull(rowPackage, "IsControlled", package.IsControlled.ToString());
                AddColumnIfNotNull(rowPackage, "LastLoadDate", package.LastLoadDate);
                AddColumnIfNotNull(rowPackage, "LastSaveDate", package.LastSaveDate);
                AddColumnIfNotNull(rowPackage, "Version", package.Version);
                AddColumnIfNotNull(rowPackage, "Protected", package.Protected.ToString());
                AddColumnIfNotNull(rowPackage, "PkgOwner", package.PkgOwner);
                AddColumnIfNotNull(rowPackage, "UMLVersion", package.UMLVersion);
                AddColumnIfNotNull(rowPackage, "UseDTD", package.UseDTD.ToString());
                AddColumnIfNotNull(rowPackage, "LogXML", package.LogXML.ToString());
                AddColumnIfNotNull(rowPackage, "CodePath", package.CodePath);
                AddColumnIfNotNull(rowPackage, "Namespace", package.Namespace);
                AddColumnIfNotNull(rowPackage, "TPos", package.TPos);
                AddColumnIfNotNull(rowPackage, "PackageFlags", package.PackageFlags);
                AddColumnIfNotNull(rowPackage, "BatchSave", package.BatchSave);
                AddColumnIfNotNull(rowPackage, "BatchLoad", package.BatchLoad);
                // The Extension pairs the numeric Parent_ID column with the parent package's guid
                // under the same attribute name. A package with no parent guid still gets an
                // Extension element, but an empty one.
                XElement extension = new XElement("Extension");
                if (!string.IsNullOrEmpty(parentGuid))
                {
                    extension.Add(new XAttribute("Parent_ID", parentGuid));
                }
                rowPackage.Add(extension);
                cm.logger.log("DEBUG", "CreateTPackageRow: Row " + package.Name + " with guid " + package.ea_guid + " was added");


                return rowPackage;
            }
            catch (Exception e)
            {
                // Returning null makes the caller's Add a no-op, because LINQ to XML ignores null
                // content. A package whose row fails is therefore missing from the table, with
                // only the error log showing it.
                cm.logger.log("ERROR", "CreateTPackageRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Function creates the t_object XML table with all t_object
        /// model data found based on model father package
        /// </summary>
        /// <param name="fatherPackage"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        private (XElement, List<ObjectDTO>) CreateTObjectTable(PackageDTO fatherPackage, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectTable");

            XElement tableObject = null;
            List<ObjectDTO> childrenObjectsDTOs = new List<ObjectDTO>();
            try
            {
                tableObject = new XElement(
                "Table",
                new XAttribute("name", "t_object"));

                //Father element object dto
                ObjectDTO fatherObjectDTO = ea.GetObjectDTOByGuid(fatherPackage.ea_guid, connection);
                // The package's own t_object record is written first. If the lookup found nothing,
                // CreateTObjectRow fails on the null, its row is dropped, and the walk below still
                // runs.
                tableObject.Add(CreateTObjectRow(fatherObjectDTO, connection));
                cm.logger.log("DEBUG", "CreateTObjectTable: Father t_object table element was added");


                //List with all childre objects
                childrenObjectsDTOs = ea.GetChildrenObjectsFromPackageDTO("Package", fatherPackage.ea_guid, fatherPackage.Package_ID, connection);

                // Same growing-list walk as t_package. Each object gets a row, and each Package
                // object's contents are appended so they are visited later in the same loop.
                for (int i = 0; i < childrenObjectsDTOs.Count; i++)
                {
                    //Add t_object
                    tableObject.Add(CreateTObjectRow(childrenObjectsDTOs[i], connection));

                    //If object indicate a child package
                    //Get all packages inside child package
                    if (childrenObjectsDTOs[i].Object_Type == "Package")
                    {
                        // For a Package object, PDATA1 is parsed as an int and passed where the
                        // top-level call passes Package_ID. int.Parse throws on an empty or
                        // non-numeric value, which ends the whole walk in the catch below.
                        List<ObjectDTO> childrenObjectsDTOsNoPakcage = ea.GetChildrenObjectsFromPackageDTO(childrenObjectsDTOs[i].Object_Type, childrenObjectsDTOs[i].ea_guid, int.Parse(childrenObjectsDTOs[i].PDATA1), connection);
                        if (childrenObjectsDTOsNoPakcage.Count > 0)
                        {
                            childrenObjectsDTOs = childrenObjectsDTOs.Concat(childrenObjectsDTOsNoPakcage).ToList();
                        }
                    }

                }
                //Add father object dto because this object is also for diagram table
                if (fatherObjectDTO != null)
                {
                    // Appended after the loop, so it is never expanded a second time. Every
                    // per-object table that follows, such as resources, attributes, operations,
                    // diagrams and connectors, also covers the package's own object.
                    childrenObjectsDTOs.Add(fatherObjectDTO);
                }
                cm.logger.log("INFO", String.Format("CreateTObjectTable: {0} rows elements were added to table t_object element", childrenObjectsDTOs.Count + 1));
            }
            catch (Exception e)
            {

                // A failure here skips the father append. The returned list then holds only the
                // objects found before the exception, and the tables built from it shrink to
                // match.
                cm.logger.log("ERROR", "CreateTObjectTable-Exception: " + e);
            }
            return (tableObject, childrenObjectsDTOs);
        }

        /// <summary>
        /// Function create a row XML element per object with their corresponding
        /// attributes and columns.
        /// </summary>
        /// <param name="objectDTO"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        private XElement CreateTObjectRow(ObjectDTO objectDTO, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectRow");
            try
            {
                // The parent guid decides which Extension variant the row gets. It is read before
                // any column is built.
                string fatherGuid = objectDTO.Parent_guid;
                XElement rowObject = new XElement("Row");
                // Object_ID, Object_Type and the four Is flags go through CreateColumn, so a null
                // Object_Type throws and the whole row is dropped. Every other field is passed to
                // AddColumnIfNotNull.
                rowObject.Add(CreateColumn("Object_ID", objectDTO.Object_ID.ToString()));
                rowObject.Add(CreateColumn("Object_Type", objectDTO.Object_Type));
                AddColumnIfNotNull(rowObject, "Diagram_ID", objectDTO.Diagram_ID.ToString());
                AddColumnIfNotNull(rowObject, "Name", objectDTO.Name);
                AddColumnIfNotNull(rowObject, "Alias", objectDTO.Alias);
                AddColumnIfNotNull(rowObject, "Author", objectDTO.Author);
                AddColumnIfNotNull(rowObject, "Version", objectDTO.Version);
                AddColumnIfNotNull(rowObject, "Note", objectDTO.Note);
                AddColumnIfNotNull(rowObject, "Package_ID", objectDTO.Package_ID.ToString());
                AddColumnIfNotNull(rowObject, "Stereotype", objectDTO.Stereotype);
                AddColumnIfNotNull(rowObject, "NType", objectDTO.NType.ToString());
                AddColumnIfNotNull(rowObject, "Complexity", objectDTO.Complexity);
                AddColumnIfNotNull(rowObject, "Effort", objectDTO.Effort.ToString());
                AddColumnIfNotNull(rowObject, "Style", objectDTO.Style);
                AddColumnIfNotNull(rowObject, "Backcolor", objectDTO.Backcolor.ToString());
                AddColumnIfNotNull(rowObject, "BorderStyle", objectDTO.BorderStyle.ToString());
                AddColumnIfNotNull(rowObject, "BorderWidth", objectDTO.BorderWidth.ToString());
                AddColumnIfNotNull(rowObject, "Fontcolor", objectDTO.Fontcolor.ToString());
                AddColumnIfNotNull(rowObject, "Bordercolor", objectDTO.Bordercolor.ToString());
                AddColumnIfNotNull(rowObject, "CreatedDate", objectDTO.CreatedDate);
                AddColumnIfNotNull(rowObject, "ModifiedDate", objectDTO.ModifiedDate);
                AddColumnIfNotNull(rowObject, "Status", objectDTO.Status);
                AddColumnIfNotNull(rowObject, "Abstract", objectDTO.Abstract);
                AddColumnIfNotNull(rowObject, "Tagged", objectDTO.Tagged.ToString());
                AddColumnIfNotNull(rowObject, "PDATA1", objectDTO.PDATA1);
                AddColumnIfNotNull(rowObject, "PDATA2", objectDTO.PDATA2);
                AddColumnIfNotNull(rowObject, "PDATA3", objectDTO.PDATA3);
                AddColumnIfNotNull(rowObject, "PDATA4", objectDTO.PDATA4);
                AddColumnIfNotNull(rowObject, "PDATA5", objectDTO.PDATA5);
                AddColumnIfNotNull(rowObject, "Concurrency", objectDTO.Concurrency);
                AddColumnIfNotNull(rowObject, "Visibility", objectDTO.Visibility);
                AddColumnIfNotNull(rowObject, "Persistence", objectDTO.Persistence);
                AddColumnIfNotNull(rowObject, "Cardinality", objectDTO.Cardinality);
                AddColumnIfNotNull(rowObject, "GenType", objectDTO.GenType);
                AddColumnIfNotNull(rowObject, "GenFile", objectDTO.GenFile);
                AddColumnIfNotNull(rowObject, "Header1", objectDTO.Header1);
                AddColumnIfNotNull(rowObject, "Header2", objectDTO.Header2);
                AddColumnIfNotNull(rowObject, "Phase", objectDTO.Phase);
                AddColumnIfNotNull(rowObject, "Scope", objectDTO.Scope);
                AddColumnIfNotNull(rowObject, "GenOption", objectDTO.GenOption);
                AddColumnIfNotNull(rowObject, "GenLinks", objectDTO.GenLinks);
                AddColumnIfNotNull(rowObject, "Classifier", objectDTO.Classifier.ToString());
                AddColumnIfNotNull(rowObject, "ea_guid", objectDTO.ea_guid);
                AddColumnIfNotNull(rowObject, "ParentID", objectDTO.ParentID.ToString());
                AddColumnIfNotNull(rowObject, "RunState", objectDTO.RunState);
                AddColumnIfNotNull(rowObject, "Classifier_guid", objectDTO.Classifier_guid);
                AddColumnIfNotNull(rowObject, "TPos", objectDTO.TPos.ToString());
                rowObject.Add(CreateColumn("IsRoot", objectDTO.IsRoot.ToString()));
                rowObject.Add(CreateColumn("IsLeaf", objectDTO.IsLeaf.ToString()));
                rowObject.Add(CreateColumn("IsSpec", objectDTO.IsSpec.ToString()));
                rowObject.Add(CreateColumn("IsActive", objectDTO.IsActive.ToString()));
                AddColumnIfNotNull(rowObject, "StateFlags", objectDTO.StateFlags);
                AddColumnIfNotNull(rowObject, "PackageFlags", objectDTO.PackageFlags);
                AddColumnIfNotNull(rowObject, "Multiplicity", objectDTO.Multiplicity);
                AddColumnIfNotNull(rowObject, "StyleEx", objectDTO.StyleEx);
                AddColumnIfNotNull(rowObject, "EventFlags", objectDTO.EventFlags);
                AddColumnIfNotNull(rowObject, "ActionFlags", objectDTO.ActionFlags);
                // The Extension's content depends on whether the object has a parent guid and
                // whether it is a package. For a non-package with a positive ParentID, building it
                // costs one extra repository query.
                XElement extension = GetExtension(fatherGuid, objectDTO, connection);
                rowObject.Add(extension);
                cm.logger.log("DEBUG", "CreateTObjectRow: Row " + objectDTO.Name + " with guid " + objectDTO.ea_guid + " was added");


                return rowObject;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTObjectRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Function creates the t_diagram XML table with all t_diagram
        /// model data found based on a list of objectDTOs.
        /// </summary>
        /// <param name="objectDTOsList"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        private (XElement, List<DiagramDTO>) CreateTDiagramTable(List<ObjectDTO> objectDTOsList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTDiagramTable");

            XElement tableDiagram = null;
            List<DiagramDTO> childrenDiagramsDTOs = new List<DiagramDTO>();
            // Holds one object's diagrams at a time. The accumulated result lives in
            // childrenDiagramsDTOs.
            List<DiagramDTO> tempDiagramsDTOs = new List<DiagramDTO>();
            try
            {
                tableDiagram = new XElement(
                "Table",
                new XAttribute("name", "t_diagram"));

                //List with all childre objects
                for (int i = 0; i < objectDTOsList.Count; i++)
                {
                    // Reset for every object, so a package whose count check finds no diagrams
                    // contributes an empty list and cannot re-add the previous object's diagrams.
                    tempDiagramsDTOs = new List<DiagramDTO>();

                    //Verify if object has associated diagrams
                    //If Object_Type is 'Package' the guid stored on
                    //PDATA1 column is used because this is the guid
                    //on the model. The value of ParentID is used because
                    //the connection between the diagram and the package must 
                    //be to the actual package and not to the current object
                    //(same case as in diagram lis)
                    if (objectDTOsList[i].Object_Type == "Package")
                    {
                        // The count query runs first, so packages without diagrams skip the full
                        // query. Packages pass PDATA1 parsed as an int and their ParentID, and
                        // int.Parse throws on a non-numeric PDATA1, ending the scan.
                        if (ea.GetNumberChildrenDiagramsForPackageDTO(objectDTOsList[i].ea_guid, connection) > 0)
                        {
                            tempDiagramsDTOs = ea.GetChildrenDiagramDTOsForPackageDTO(objectDTOsList[i].ea_guid,
                                int.Parse(objectDTOsList[i].PDATA1), (int)objectDTOsList[i].ParentID, connection);
                        }
                    }
                    else
                    {
                        // Non-package objects always run the full query, with their Package_ID and
                        // their own Object_ID. Example: a class with Object_ID 42 in package 7
                        // queries with its guid, 7 and 42.
                        tempDiagramsDTOs = ea.GetChildrenDiagramDTOsForPackageDTO(objectDTOsList[i].ea_guid, (int)objectDTOsList[i].Package_ID, objectDTOsList[i].Object_ID, connection);
                    }
                    if (tempDiagramsDTOs.Count > 0)
                    {
                        // Concat and ToList build a new combined list each time. Diagrams
                        // therefore keep the order of the objects that own them.
                        childrenDiagramsDTOs = childrenDiagramsDTOs.Concat(tempDiagramsDTOs).ToList();
                    }
                }

                //Add t_diagram
                for (int i = 0; i < childrenDiagramsDTOs.Count; i++)
                {
                    // Rows are written only after every diagram is collected. A diagram whose row
                    // fails is dropped from the table but stays in the returned list.
                    tableDiagram.Add(CreateTDiagramRow(childrenDiagramsDTOs[i], connection));
                }
                if (tableDiagram.HasElements)
                {
                    cm.logger.log("INFO", String.Format("CreateTDiagramTable: {0} rows elements were added to table t_diagram element", childrenDiagramsDTOs.Count + 1));
                }

            }
            catch (Exception e)
            {
                // If the collecting loop fails, the diagrams gathered so far are returned with no
                // rows written. The caller then finds an empty table and skips the diagram
                // objects, links and guids.
                cm.logger.log("ERROR", "CreateTDiagramTable-Exception: " + e);
            }
            return (tableDiagram, childrenDiagramsDTOs);
        }

        /// <summary>
        /// Maps one diagram record to a Row. Diagram_ID, the three Att flags, the three Show flags
        /// and Locked are always written; the rest are passed to AddColumnIfNotNull. The Extension
        /// replaces numeric package and parent ids with guids.
        /// </summary>
        private XElement CreateTDiagramRow(DiagramDTO diagramDTO, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTDiagramRow");
            try
            {
                XElement rowDiagram = new XElement("Row");
                rowDiagram.Add(CreateColumn("Diagram_ID", diagramDTO.Diagram_ID.ToString()));
                AddColumnIfNotNull(rowDiagram, "Package_ID", diagramDTO.Package_ID.ToString());
                AddColumnIfNotNull(rowDiagram, "ParentID", diagramDTO.ParentID.ToString());
                AddColumnIfNotNull(rowDiagram, "Diagram_Type", diagramDTO.Diagram_Type);
                AddColumnIfNotNull(rowDiagram, "Name", diagramDTO.Name);
                AddColumnIfNotNull(rowDiagram, "Version", diagramDTO.Version);
                AddColumnIfNotNull(rowDiagram, "Author", diagramDTO.Author);
                AddColumnIfNotNull(rowDiagram, "ShowDetails", diagramDTO.ShowDetails.ToString());
                AddColumnIfNotNull(rowDiagram, "Notes", diagramDTO.Notes);
                AddColumnIfNotNull(rowDiagram, "Stereotype", diagramDTO.Stereotype);
                rowDiagram.Add(CreateColumn("AttPub", diagramDTO.AttPub.ToString()));
                rowDiagram.Add(CreateColumn("AttPri", diagramDTO.AttPri.ToString()));
                rowDiagram.Add(CreateColumn("AttPro", diagramDTO.AttPro.ToString()));
                AddColumnIfNotNull(rowDiagram, "Orientation", diagramDTO.Orientation);
                AddColumnIfNotNull(rowDiagram, "cx", diagramDTO.cx.ToString());
                AddColumnIfNotNull(rowDiagram, "cy", diagramDTO.cy.ToString());
                AddColumnIfNotNull(rowDiagram, "Scale", diagramDTO.Scale.ToString());
                AddColumnIfNotNull(rowDiagram, "CreatedDate", diagramDTO.CreatedDate);
                AddColumnIfNotNull(rowDiagram, "ModifiedDate", diagramDTO.ModifiedDate);
                AddColumnIfNotNull(rowDiagram, "HTMLPath", diagramDTO.HTMLPath);
                rowDiagram.Add(CreateColumn("ShowForeign", diagramDTO.ShowForeign.ToString()));
                rowDiagram.Add(CreateColumn("ShowBorder", diagramDTO.ShowBorder.ToString()));
                rowDiagram.Add(CreateColumn("ShowPackageContents", diagramDTO.ShowPackageContents.ToString()));
                AddColumnIfNotNull(rowDiagram, "PDATA", diagramDTO.PDATA);
                rowDiagram.Add(CreateColumn("Locked", diagramDTO.Locked.ToString()));
                AddColumnIfNotNull(rowDiagram, "ea_guid", diagramDTO.ea_guid);
                AddColumnIfNotNull(rowDiagram, "TPos", diagramDTO.TPos.ToString());
                AddColumnIfNotNull(rowDiagram, "Swimlanes", diagramDTO.Swimlanes);
                AddColumnIfNotNull(rowDiagram, "StyleEx", diagramDTO.StyleEx);
                // Building this Extension queries the repository for the package guid. An
                // exception there is caught below and drops the row.
                XElement extension = GetExtension(diagramDTO, connection);
                rowDiagram.Add(extension);
                cm.logger.log("DEBUG", "CreateTDiagramRow: Row " + diagramDTO.Name + " with guid " + diagramDTO.ea_guid + " was added");


                return rowDiagram;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTDiagramRow-Exception: " + e);
                return null;
            }
        }


        /// <summary>
        /// Function generates xml table for t_diagramobjects
        /// </summary>
        /// <param name="diagramDTOsList"></param>
        private (XElement, List<String>) CreateTDiagramObjectsTable(List<DiagramDTO> diagramDTOsList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTDiagramObjectsTable");

            XElement tableDiagramObjects = null;
            List<String> diagramGuids = new List<String>();
            // A single list gathers the diagram objects of every diagram. Rows are written only
            // after the loop finishes.
            List<DiagramObjectsDTO> tempDiagramObjectsDTOsList = new List<DiagramObjectsDTO>();
            try
            {
                tableDiagramObjects = new XElement(
                "Table",
                new XAttribute("name", "t_diagramobjects"));

                for (int i = 0; i < diagramDTOsList.Count; i++)
                {
                    // Appends this diagram's placements to the running list instead of keeping a
                    // list per diagram.
                    tempDiagramObjectsDTOsList.AddRange(ea.GetTdiagramObjects(diagramDTOsList[i].Diagram_ID, connection));

                    //Get just diagram objects with not nulls objects
                    if (tempDiagramObjectsDTOsList.Count > 0)
                    {
                        diagramGuids.Add(diagramDTOsList[i].ea_guid);
                    }
                }

                //Add rows to tableDiagramObjects
                for (int i = 0; i < tempDiagramObjectsDTOsList.Count; i++)
                {
                    // One row per placement, in diagram order. A placement whose row fails is
                    // dropped without affecting the others.
                    tableDiagramObjects.Add(CreateTDiagramObjectsRow(tempDiagramObjectsDTOsList[i], connection));
                }
                if (tableDiagramObjects.HasElements)
                {
                    cm.logger.log("INFO", String.Format("CreateTDiagramObjectsTable: {0} rows elements were added to table t_diagramobjects", diagramDTOsList.Count + 1));
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTDiagramObjectsTable-Exception: " + e);
            }
            // The guid list feeds t_xref through GenerateSnapshotXml, while the table goes
            // straight into the document.
            return (tableDiagramObjects, diagramGuids);
        }

        /// <summary>
        /// Writes one placement row; Diagram_ID and Instance_ID are always present. The Extension
        /// costs two repository lookups per row, one for the diagram guid and one for the object
        /// guid.
        /// </summary>
        private XElement CreateTDiagramObjectsRow(DiagramObjectsDTO diagramObjectsDTO, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTDiagramObjectsRow");
            try
            {
                XElement rowDiagramObjects = new XElement("Row");
                rowDiagramObjects.Add(CreateColumn("Diagram_ID", diagramObjectsDTO.Diagram_ID.ToString()));
                AddColumnIfNotNull(rowDiagramObjects, "Object_ID", diagramObjectsDTO.Object_ID.ToString());
                AddColumnIfNotNull(rowDiagramObjects, "RectTop", diagramObjectsDTO.RectTop.ToString());
                AddColumnIfNotNull(rowDiagramObjects, "RectLeft", diagramObjectsDTO.RectLeft.ToString());
                AddColumnIfNotNull(rowDiagramObjects, "RectRight", diagramObjectsDTO.RectRight.ToString());
                AddColumnIfNotNull(rowDiagramObjects, "RectBottom", diagramObjectsDTO.RectBottom.ToString());
                AddColumnIfNotNull(rowDiagramObjects, "Sequence", diagramObjectsDTO.Sequence.ToString());
                AddColumnIfNotNull(rowDiagramObjects, "ObjectStyle", diagramObjectsDTO.ObjectStyle);
                rowDiagramObjects.Add(CreateColumn("Instance_ID", diagramObjectsDTO.Instance_ID.ToString()));
                //Get extensions
                Dictionary<string, string> atributesDict = new Dictionary<string, string>
                {
                    { "Diagram_ID", ea.GetColumnAttributeFromTable("t_diagram", "ea_guid", "Diagram_ID",  diagramObjectsDTO.Diagram_ID.ToString(), connection) },
                    { "Object_ID", ea.GetGuidFromObjectId((int)diagramObjectsDTO.Object_ID, connection) }
                };
                // If either lookup returned null, creating its attribute throws, the catch below
                // runs, and the placement row is dropped.
                XElement extension = GetExtension(atributesDict);
                rowDiagramObjects.Add(extension);
                cm.logger.log("DEBUG", String.Format("CreateTDiagramObjectsRow: Row with instance_ID {0} was added", diagramObjectsDTO.Instance_ID));


                return rowDiagramObjects;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTDiagramObjectsRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Function generates XML table for t_xref
        /// </summary>
        /// <param name="clientGuidList"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        private XElement CreateTxrefTable(List<String> clientGuidList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTxrefTable");

            XElement tableXref = null;
            try
            {
                tableXref = new XElement(
                "Table",
                new XAttribute("name", "t_xref"));

                // Each client guid may yield several xref records. They are written in client
                // order, then in the order the query returns them.
                for (int i = 0; i < clientGuidList.Count; i++)
                {
                    List<XRefDTO> xrefDTOList = ea.GetXrefRegister(clientGuidList[i], connection);
                    foreach (XRefDTO currentXref in xrefDTOList)
                    {
                        // Records without a Client are skipped, so only cross references bound to
                        // a client reach the table.
                        if (currentXref.Client != null) {
                            tableXref.Add(CreateTXrefRow(currentXref));
                        }
                    }
                }

                if (tableXref.HasElements)
                {
                    cm.logger.log("INFO", "CreateTxrefTable: item was added to table t_xref");
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTxrefTable-Exception: " + e);
            }
            // The table is returned even when empty. GenerateSnapshotXml adds it without checking
            // for rows.
            return tableXref;
        }

        /// <summary>
        /// XrefID is already text and goes through CreateColumn, so a record without one is
        /// dropped. Unlike most rows, this one has no Extension element.
        /// </summary>
        private XElement CreateTXrefRow(XRefDTO xrefDTO)
        {
            cm.logger.log("DEBUG", "Start CreateTXrefRow");
            try
            {
                XElement rowXref = new XElement("Row");
                rowXref.Add(CreateColumn("XrefID", xrefDTO.XrefID));
                AddColumnIfNotNull(rowXref, "Name", xrefDTO.Name);
                AddColumnIfNotNull(rowXref, "Type", xrefDTO.Type);
                AddColumnIfNotNull(rowXref, "Visibility", xrefDTO.Visibility);
                AddColumnIfNotNull(rowXref, "Namespace", xrefDTO.Namespace);
                AddColumnIfNotNull(rowXref, "Requirement", xrefDTO.Requirement);
                AddColumnIfNotNull(rowXref, "Constraint", xrefDTO.Constraint);
                AddColumnIfNotNull(rowXref, "Behavior", xrefDTO.Behavior);
                AddColumnIfNotNull(rowXref, "Partition", xrefDTO.Partition);
                AddColumnIfNotNull(rowXref, "Description", xrefDTO.Description);
                AddColumnIfNotNull(rowXref, "Client", xrefDTO.Client);
                AddColumnIfNotNull(rowXref, "Supplier", xrefDTO.Supplier);
                AddColumnIfNotNull(rowXref, "Link", xrefDTO.Link);

                cm.logger.log("DEBUG", "CreateTXrefRow: Row with CLient " + xrefDTO.Client + " was added");


                return rowXref;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTXrefRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Builds t_objectproperties from the properties of each listed object. Objects with an
        /// Object_ID of 0 or less are skipped without a query.
        /// </summary>
        private XElement CreateTObjectPropertiesTable(List<ObjectDTO> objectsList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectPropertiesTable");

            XElement tObjectPropertiesTable = null;
            try
            {
                tObjectPropertiesTable = new XElement(
                "Table",
                new XAttribute("name", "t_objectproperties"));

                for (int i = 0; i < objectsList.Count; i++)
                {
                    // Example: elementList holding objects with ids 5, 0 and 9 queries properties
                    // for 5 and 9 only.
                    if (objectsList[i].Object_ID > 0)
                    {
                        List<ObjectPropertiesDTO> objectPropertiesDTOsList = ea.GetTobjectsProperties(objectsList[i].Object_ID, connection);
                        foreach (ObjectPropertiesDTO objectPropertiesDTO in objectPropertiesDTOsList)
                        {
                            tObjectPropertiesTable.Add(CreateTObjectPropertiesRow(objectPropertiesDTO));
                        }
                    }
                }


                cm.logger.log("INFO", "CreateTObjectPropertiesTable: rows elements were added to table t_objectproperties element");
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTObjectPropertiesTable-Exception: " + e);
            }
            return tObjectPropertiesTable;
        }

        /// <summary>
        /// PropertyID is the only mandatory column. The Extension maps Object_ID to the owning
        /// object's guid from parent_guid, and a null guid throws and drops the row.
        /// </summary>
        private XElement CreateTObjectPropertiesRow(ObjectPropertiesDTO objectProperties)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectPropertiesRow");
            try
            {
                XElement rowObjProperties = new XElement("Row");
                rowObjProperties.Add(CreateColumn("PropertyID", objectProperties.PropertyID.ToString()));
                AddColumnIfNotNull(rowObjProperties, "Object_ID", objectProperties.Object_ID.ToString());
                AddColumnIfNotNull(rowObjProperties, "Property", objectProperties.Property);
                AddColumnIfNotNull(rowObjProperties, "Value", objectProperties.Value);
                AddColumnIfNotNull(rowObjProperties, "Notes", objectProperties.Notes);
                AddColumnIfNotNull(rowObjProperties, "ea_guid", objectProperties.ea_guid);


                XElement extension = GetExtension("Object_ID", objectProperties.parent_guid);
                rowObjProperties.Add(extension);
                cm.logger.log("DEBUG", String.Format("CreateTObjectPropertiesRow: Row with Object_ID: {0} was added", objectProperties.Object_ID));


                return rowObjProperties;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTObjectPropertiesRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Builds t_objectfiles with the same rule as properties: only objects with a positive
        /// Object_ID are queried, and each returned file record becomes one row.
        /// </summary>
        private XElement CreateTObjectFilesTable(List<ObjectDTO> objectsList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectFilesTable");

            XElement tObjectFilesTable = null;
            try
            {
                tObjectFilesTable = new XElement(
                "Table",
                new XAttribute("name", "t_objectfiles"));

                for (int i = 0; i < objectsList.Count; i++)
                {
                    if (objectsList[i].Object_ID > 0)
                    {
                        List<ObjectFilesDTO> objectFilesDTOsList = ea.GetTobjectFiles(objectsList[i].Object_ID, connection);
                        foreach (ObjectFilesDTO objectFilesDTO in objectFilesDTOsList)
                        {
                            tObjectFilesTable.Add(CreateTObjectFilesRow(objectFilesDTO));
                        }
                    }
                }


                cm.logger.log("INFO", "CreateTObjectFilesTable: rows elements were added to table t_objectfiles element");
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTObjectFilesTable-Exception: " + e);
            }
            return tObjectFilesTable;
        }

        /// <summary>
        /// Object_ID is the only mandatory column. The Extension carries the owning object's guid,
        /// and a null guid makes the row fail and be dropped.
        /// </summary>
        private XElement CreateTObjectFilesRow(ObjectFilesDTO objectFiles)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectFilesRow");
            try
            {
                XElement rowObjFile = new XElement("Row");
                rowObjFile.Add(CreateColumn("Object_ID", objectFiles.Object_ID.ToString()));
                AddColumnIfNotNull(rowObjFile, "FileName", objectFiles.FileName);
                AddColumnIfNotNull(rowObjFile, "Type", objectFiles.Type);
                AddColumnIfNotNull(rowObjFile, "Note", objectFiles.Note);
                AddColumnIfNotNull(rowObjFile, "FileSize", objectFiles.FileSize);
                AddColumnIfNotNull(rowObjFile, "FileDate", objectFiles.FileDate);

                XElement extension = GetExtension("Object_ID", objectFiles.Object_ea_guid);
                rowObjFile.Add(extension);
                cm.logger.log("DEBUG", String.Format("CreateTObjectFilesRow: Row with Object_ID: {0} was added", objectFiles.Object_ID));


                return rowObjFile;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTObjectFilesRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Unlike the properties, files and requires tables, this one queries every listed object,
        /// including those whose Object_ID is 0 or less.
        /// </summary>
        private XElement CreateTObjectResourceTable(List<ObjectDTO> objectDTOList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectResourceTable");

            XElement tObjectResourceTable = null;
            int objectsResourceCounter = 0;
            try
            {
                tObjectResourceTable = new XElement(
                "Table",
                new XAttribute("name", "t_objectresource"));

                for (int i = 0; i < objectDTOList.Count; i++)
                {
                    List<ObjectResourceDTO> objectResourcesDTOList = ea.GetTobjectsResources(objectDTOList[i].Object_ID, connection);

                    //Create row per objectResource
                    foreach (ObjectResourceDTO objectResourceDTO in objectResourcesDTOList)
                    {
                        tObjectResourceTable.Add(CreateTObjectResourceRow(objectResourceDTO));
                        // The counter rises once per resource record returned, so it also counts
                        // records whose row failed and was dropped.
                        objectsResourceCounter++;
                    }

                }


                cm.logger.log("INFO", String.Format("CreateTObjectResourceTable: {0} rows elements were added to table t_object element", objectsResourceCounter));
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTObjectResourceTable-Exception: " + e);
            }
            return tObjectResourceTable;
        }

        /// <summary>
        /// Object_ID, Resource and Role are mandatory, so a resource whose Resource or Role is null
        /// throws and is dropped. The Extension carries the owner's guid from parent_guid.
        /// </summary>
        private XElement CreateTObjectResourceRow(ObjectResourceDTO objectResource)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectResourceRow");
            try
            {
                XElement rowObjResource = new XElement("Row");
                rowObjResource.Add(CreateColumn("Object_ID", objectResource.Object_ID.ToString()));
                rowObjResource.Add(CreateColumn("Resource", objectResource.Resource));
                rowObjResource.Add(CreateColumn("Role", objectResource.Role));
                AddColumnIfNotNull(rowObjResource, "Time", objectResource.Time.ToString());
                AddColumnIfNotNull(rowObjResource, "Notes", objectResource.Notes);
                AddColumnIfNotNull(rowObjResource, "PercentComplete", objectResource.PercentComplete.ToString());
                AddColumnIfNotNull(rowObjResource, "DateStart", objectResource.DateStart.ToString());
                AddColumnIfNotNull(rowObjResource, "DateEnd", objectResource.DateEnd.ToString());
                AddColumnIfNotNull(rowObjResource, "History", objectResource.History);
                AddColumnIfNotNull(rowObjResource, "ExpectedHours", objectResource.ExpectedHours.ToString());
                AddColumnIfNotNull(rowObjResource, "ActualHours", objectResource.ActualHours.ToString());

                XElement extension = GetExtension("Object_ID", objectResource.parent_guid);
                rowObjResource.Add(extension);
                cm.logger.log("DEBUG", String.Format("CreateTObjectResourceRow: Row with Object_ID: {0} was added", objectResource.Object_ID));


                return rowObjResource;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTObjectResourceRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Builds t_objectrequires for objects with a positive Object_ID only. Each requirement
        /// record returned becomes one row.
        /// </summary>
        private XElement CreateTObjectRequiresTable(List<ObjectDTO> objectsList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectRequiresTable");

            XElement tObjectRequiresTable = null;
            try
            {
                tObjectRequiresTable = new XElement(
                "Table",
                new XAttribute("name", "t_objectrequires"));

                for (int i = 0; i < objectsList.Count; i++)
                {
                    if (objectsList[i].Object_ID > 0)
                    {
                        List<ObjectRequiresDTO> objectRequiresDTOsList = ea.GetTobjectRequires(objectsList[i].Object_ID, connection);
                        foreach (ObjectRequiresDTO objectRequiresDTO in objectRequiresDTOsList)
                        {
                            tObjectRequiresTable.Add(CreateTObjectRequiresRow(objectRequiresDTO));
                        }
                    }
                }


                cm.logger.log("INFO", "CreateTObjectRequiresTable: rows elements were added to table t_objectrequires element");
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTObjectRequiresTable-Exception: " + e);
            }
            return tObjectRequiresTable;
        }

        /// <summary>
        /// ReqID is the only mandatory column. The Extension maps Object_ID to the owning object's
        /// guid, and a null guid drops the row.
        /// </summary>
        private XElement CreateTObjectRequiresRow(ObjectRequiresDTO objectRequire)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectRequiresRow");
            try
            {
                XElement rowObjRequire = new XElement("Row");
                rowObjRequire.Add(CreateColumn("ReqID", objectRequire.ReqID.ToString()));
                AddColumnIfNotNull(rowObjRequire, "Object_ID", objectRequire.Object_ID.ToString());
                AddColumnIfNotNull(rowObjRequire, "Requirement", objectRequire.Requirement);
                AddColumnIfNotNull(rowObjRequire, "ReqType", objectRequire.ReqType);
                AddColumnIfNotNull(rowObjRequire, "Status", objectRequire.Status);
                AddColumnIfNotNull(rowObjRequire, "Notes", objectRequire.Notes);
                AddColumnIfNotNull(rowObjRequire, "Stability", objectRequire.Stability);
                AddColumnIfNotNull(rowObjRequire, "Difficulty", objectRequire.Difficulty);
                AddColumnIfNotNull(rowObjRequire, "Priority", objectRequire.Priority);
                AddColumnIfNotNull(rowObjRequire, "LastUpdate", objectRequire.LastUpdate.ToString());

                XElement extension = GetExtension("Object_ID", objectRequire.Object_ea_guid);
                rowObjRequire.Add(extension);
                cm.logger.log("DEBUG", String.Format("CreateTObjectRequiresRow: Row with Object_ID: {0} was added", objectRequire.Object_ID));


                return rowObjRequire;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTObjectRequiresRow-Exception: " + e);
                return null;
            }
        }


        /// <summary>
        /// Function generates xml table for t_attribute
        /// </summary>
        /// <param name="objectDTOList"></param>
        /// <param name="connection"></param>
        private (XElement, List<AttributeDTO>) CreateTattributeTable(List<ObjectDTO> objectDTOList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTattributeTable");

            XElement tableAttribute = null;
            List<AttributeDTO> attributeDTOsListResut = new List<AttributeDTO>();
            try
            {
                tableAttribute = new XElement(
                "Table",
                new XAttribute("name", "t_attribute"));

                for (int i = 0; i < objectDTOList.Count; i++)
                {
                    // One attribute query per listed object, including the package's own object
                    // that CreateTObjectTable appends last.
                    List<AttributeDTO> attributteDTOList = ea.GetTattributes(objectDTOList[i].Object_ID, connection);
                    foreach (AttributeDTO attributteDTO in attributteDTOList)
                    {
                        tableAttribute.Add(CreateTattributeRow(attributteDTO, connection));
                        // Added to the result list whether or not its row was built, so downstream
                        // tag and xref lookups also cover attributes whose row failed.
                        attributeDTOsListResut.Add(attributteDTO);
                    }
                }
                cm.logger.log("INFO", String.Format("CreateTattributeTable: {0} rows elements were added to table t_object element", attributeDTOsListResut.Count + 1));
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTattributeTable-Exception: " + e);
            }
            return (tableAttribute, attributeDTOsListResut);
        }
        /// <summary>
        /// ID is the only column written through CreateColumn; every other field, including
        /// Object_ID, is passed to AddColumnIfNotNull. The Extension depends on whether the
        /// attribute has a classifier.
        /// </summary>
        private XElement CreateTattributeRow(AttributeDTO attributeDTO, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTattributesRow");
            try
            {
                XElement rowAttribute = new XElement("Row");
                AddColumnIfNotNull(rowAttribute, "Object_ID", attributeDTO.Object_ID.ToString());
                AddColumnIfNotNull(rowAttribute, "Name", attributeDTO.Name);
                AddColumnIfNotNull(rowAttribute, "Scope", attributeDTO.Scope);
                AddColumnIfNotNull(rowAttribute, "Stereotype", attributeDTO.Stereotype);
                AddColumnIfNotNull(rowAttribute, "Containment", attributeDTO.Containment);
                AddColumnIfNotNull(rowAttribute, "IsStatic", attributeDTO.IsStatic.ToString());
                AddColumnIfNotNull(rowAttribute, "IsCollection", attributeDTO.IsCollection.ToString());
                AddColumnIfNotNull(rowAttribute, "IsOrdered", attributeDTO.IsOrdered.ToString());
                AddColumnIfNotNull(rowAttribute, "AllowDuplicates", attributeDTO.AllowDuplicates.ToString());
                AddColumnIfNotNull(rowAttribute, "LowerBound", attributeDTO.LowerBound);
                AddColumnIfNotNull(rowAttribute, "UpperBound", attributeDTO.UpperBound);
                AddColumnIfNotNull(rowAttribute, "Container", attributeDTO.Container);
                AddColumnIfNotNull(rowAttribute, "Notes", attributeDTO.Notes);
                AddColumnIfNotNull(rowAttribute, "Derived", attributeDTO.Derived);
                rowAttribute.Add(CreateColumn("ID", attributeDTO.ID.ToString()));
                AddColumnIfNotNull(rowAttribute, "Pos", attributeDTO.Pos.ToString());
                AddColumnIfNotNull(rowAttribute, "GenOption", attributeDTO.GenOption);
                AddColumnIfNotNull(rowAttribute, "Length", attributeDTO.Length.ToString());
                AddColumnIfNotNull(rowAttribute, "Precision", attributeDTO.Precision.ToString());
                AddColumnIfNotNull(rowAttribute, "Scale", attributeDTO.Scale.ToString());
                AddColumnIfNotNull(rowAttribute, "Const", attributeDTO.Const.ToString());
                AddColumnIfNotNull(rowAttribute, "Style", attributeDTO.Style);
                AddColumnIfNotNull(rowAttribute, "Classifier", attributeDTO.Classifier);
                AddColumnIfNotNull(rowAttribute, "Default", attributeDTO.Default);
                AddColumnIfNotNull(rowAttribute, "Type", attributeDTO.Type);
                AddColumnIfNotNull(rowAttribute, "ea_guid", attributeDTO.ea_guid);
                AddColumnIfNotNull(rowAttribute, "StyleEx", attributeDTO.StyleEx);



                XElement extension;
                // An empty Classifier leaves only the owner guid. Otherwise Classifier is read as
                // an object id. Example: "15" resolves to the guid of object 15, and the Extension
                // gets both Object_ID and Classifier attributes. A non-numeric Classifier throws a
                // FormatException and the row is dropped.
                if (String.IsNullOrEmpty(attributeDTO.Classifier))
                {
                    extension = GetExtension("Object_ID", attributeDTO.parent_guid);
                }
                else
                {
                    Dictionary<string, string> atributesDict = new Dictionary<string, string>
                    {
                        { "Object_ID", attributeDTO.parent_guid },
                        { "Classifier", ea.GetGuidFromObjectId(Convert.ToInt32(attributeDTO.Classifier), connection) }
                    };
                    extension = GetExtension(atributesDict);
                }
                rowAttribute.Add(extension);
                cm.logger.log("DEBUG", String.Format("CreateTattributesRow: Row with Object_ID: {0} was added", attributeDTO.Object_ID));


                return rowAttribute;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTattributesRow-Exception: " + e);
                return null;
            }
        }


        /// <summary>
        /// Function generates xml table for t_attributeTag
        /// </summary>
        /// <param name="attributeDTOList"></param>
        /// <param name="connection"></param>
        private XElement CreateTattributeTagTable(List<AttributeDTO> attributeDTOList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTattributeTagTable");

            XElement tableAttributeTag = null;
            int attributeCounter = 0;
            try
            {
                tableAttributeTag = new XElement(
                "Table",
                new XAttribute("name", "t_attributetag"));

                for (int i = 0; i < attributeDTOList.Count; i++)
                {
                    // Tags are fetched per attribute by its numeric ID together with its guid.
                    // Each tag record becomes one row, and the counter counts records returned.
                    List<AttributeTagDTO> attributteTagDTOList = ea.GetTattributeTag(attributeDTOList[i].ID, attributeDTOList[i].ea_guid, connection);
                    foreach (AttributeTagDTO attributteTagDTO in attributteTagDTOList)
                    {
                        tableAttributeTag.Add(CreateTattributeTagRow(attributteTagDTO));
                        attributeCounter++;
                    }
                }
                cm.logger.log("INFO", String.Format("CreateTattributeTagTable: {0} rows elements were added to table t_object element", attributeCounter));
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTattributeTagTable-Exception: " + e);
            }
            return tableAttributeTag;
        }
        /// <summary>
        /// PropertyID is mandatory. The Extension maps ElementID to the owning attribute's guid,
        /// and a null guid drops the row.
        /// </summary>
        private XElement CreateTattributeTagRow(AttributeTagDTO attributeTag)
        {
            cm.logger.log("DEBUG", "Start CreateTattributesTagRow");
            try
            {
                XElement rowAttributeTag = new XElement("Row");
                rowAttributeTag.Add(CreateColumn("PropertyID", attributeTag.PropertyID.ToString()));
                AddColumnIfNotNull(rowAttributeTag, "ElementID", attributeTag.ElementID.ToString());
                AddColumnIfNotNull(rowAttributeTag, "Property", attributeTag.Property);
                AddColumnIfNotNull(rowAttributeTag, "VALUE", attributeTag.VALUE);
                AddColumnIfNotNull(rowAttributeTag, "NOTES", attributeTag.NOTES);
                AddColumnIfNotNull(rowAttributeTag, "ea_guid", attributeTag.ea_guid);

                XElement extension = GetExtension("ElementID", attributeTag.attribute_guid);
                rowAttributeTag.Add(extension);
                cm.logger.log("DEBUG", "CreateTattributesTagRow: Row with ea_guid: " + attributeTag.ea_guid + " was added");


                return rowAttributeTag;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTattributesTagRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Function generates xml table for t_operation
        /// </summary>
        /// <param name="objectDTOList"></param>
        /// <param name="connection"></param>
        private (XElement, List<OperationDTO>) CreateToperationTable(List<ObjectDTO> objectDTOList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateToperationTable");

            XElement tableOperation = null;
            List<OperationDTO> operationDTOListResult = new List<OperationDTO>();
            try
            {
                tableOperation = new XElement(
                "Table",
                new XAttribute("name", "t_operation"));

                for (int i = 0; i < objectDTOList.Count; i++)
                {
                    // One operation query per listed object. Each operation is added to the result
                    // list whether or not its row was built.
                    List<OperationDTO> operationDTOList = ea.GetToperations(objectDTOList[i].Object_ID, connection);
                    foreach (OperationDTO operationDTO in operationDTOList)
                    {
                        tableOperation.Add(CreateToperationRow(operationDTO));
                        operationDTOListResult.Add(operationDTO);
                    }
                }
                cm.logger.log("INFO", String.Format("CreateToperationTable: {0} rows elements were added to table t_object element", operationDTOListResult.Count + 1));
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateToperationTable-Exception: " + e);
            }
            return (tableOperation, operationDTOListResult);
        }
        /// <summary>
        /// Only Pure and the three Is flags go through CreateColumn. Nullable ids use ?.ToString(),
        /// so a missing Object_ID, Pos or Const passes null to AddColumnIfNotNull instead of
        /// throwing.
        /// </summary>
        private XElement CreateToperationRow(OperationDTO operationDTO)
        {
            cm.logger.log("DEBUG", "Start CreateToperationsRow");
            try
            {
                XElement rowOperation = new XElement("Row");
                AddColumnIfNotNull(rowOperation, "OperationID", operationDTO.OperationID.ToString());
                AddColumnIfNotNull(rowOperation, "Object_ID", operationDTO.Object_ID?.ToString());
                AddColumnIfNotNull(rowOperation, "Name", operationDTO.Name);
                AddColumnIfNotNull(rowOperation, "Scope", operationDTO.Scope);
                AddColumnIfNotNull(rowOperation, "Type", operationDTO.Type);
                AddColumnIfNotNull(rowOperation, "ReturnArray", operationDTO.ReturnArray);
                AddColumnIfNotNull(rowOperation, "Stereotype", operationDTO.Stereotype);
                AddColumnIfNotNull(rowOperation, "IsStatic", operationDTO.IsStatic);
                AddColumnIfNotNull(rowOperation, "Concurrency", operationDTO.Concurrency);
                AddColumnIfNotNull(rowOperation, "Notes", operationDTO.Notes);
                AddColumnIfNotNull(rowOperation, "Behaviour", operationDTO.Behaviour);
                AddColumnIfNotNull(rowOperation, "Abstract", operationDTO.Abstract);
                AddColumnIfNotNull(rowOperation, "GenOption", operationDTO.GenOption);
                AddColumnIfNotNull(rowOperation, "Synchronized", operationDTO.Synchronized);
                AddColumnIfNotNull(rowOperation, "Pos", operationDTO.Pos?.ToString());
                AddColumnIfNotNull(rowOperation, "Const", operationDTO.Const?.ToString());
                AddColumnIfNotNull(rowOperation, "Style", operationDTO.Style);
                rowOperation.Add(CreateColumn("Pure", operationDTO.Pure.ToString()));
                AddColumnIfNotNull(rowOperation, "Throws", operationDTO.Throws);
                AddColumnIfNotNull(rowOperation, "Classifier", operationDTO.Classifier);
                AddColumnIfNotNull(rowOperation, "Code", operationDTO.Code);
                rowOperation.Add(CreateColumn("IsRoot",operationDTO.IsRoot.ToString()));
                rowOperation.Add(CreateColumn("IsLeaf",operationDTO.IsLeaf.ToString()));
                rowOperation.Add(CreateColumn("IsQuery",operationDTO.IsQuery.ToString()));
                AddColumnIfNotNull(rowOperation, "StateFlags", operationDTO.StateFlags);
                AddColumnIfNotNull(rowOperation, "ea_guid", operationDTO.ea_guid);
                AddColumnIfNotNull(rowOperation, "StyleEx", operationDTO.StyleEx);


                // The Extension maps Object_ID to the owning object's guid, and a null parent_guid
                // drops the row.
                XElement extension = GetExtension("Object_ID", operationDTO.parent_guid);
                rowOperation.Add(extension);
                cm.logger.log("DEBUG", String.Format("CreateToperationsRow: Row with Object_ID: {0} was added", operationDTO.Object_ID));


                return rowOperation;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateToperationsRow-Exception: " + e);
                return null;
            }
        }


        /// <summary>
        /// Function generates xml table for t_operationTag
        /// </summary>
        /// <param name="operationDTOList"></param>
        /// <param name="connection"></param>
        private XElement CreateToperationTagTable(List<OperationDTO> operationDTOList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateToperationTagTable");

            XElement tableOperationTag = null;
            int operationTagCounter = 0;
            try
            {
                tableOperationTag = new XElement(
                "Table",
                new XAttribute("name", "t_operationtag"));

                for (int i = 0; i < operationDTOList.Count; i++)
                {
                    // Tags are fetched per operation by its OperationID and guid. Each returned
                    // record becomes one row and raises the counter.
                    List<OperationTagDTO> operationTagDTOList = ea.GetToperationTag(operationDTOList[i].OperationID, operationDTOList[i].ea_guid, connection);
                    foreach (OperationTagDTO operationTagDTO in operationTagDTOList)
                    {
                        tableOperationTag.Add(CreateToperationTagRow(operationTagDTO));
                        operationTagCounter++;
                    }
                }
                cm.logger.log("INFO", String.Format("CreateToperationTagTable: {0} rows elements were added to table t_operationtag element", operationTagCounter));
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateToperationTagTable-Exception: " + e);
            }
            return tableOperationTag;
        }

        /// <summary>
        /// PropertyID is mandatory. The Extension maps ElementID to the owning operation's guid,
        /// and a null guid drops the row.
        /// </summary>
        private XElement CreateToperationTagRow(OperationTagDTO operationTag)
        {
            cm.logger.log("DEBUG", "Start CreateToperationsTagRow");
            try
            {
                XElement rowOperationTag = new XElement("Row");
                rowOperationTag.Add(CreateColumn("PropertyID", operationTag.PropertyID.ToString()));
                AddColumnIfNotNull(rowOperationTag, "ElementID", operationTag.ElementID.ToString());
                AddColumnIfNotNull(rowOperationTag, "Property", operationTag.Property);
                AddColumnIfNotNull(rowOperationTag, "VALUE", operationTag.VALUE);
                AddColumnIfNotNull(rowOperationTag, "NOTES", operationTag.NOTES);
                AddColumnIfNotNull(rowOperationTag, "ea_guid", operationTag.ea_guid);

                XElement extension = GetExtension("ElementID", operationTag.operation_guid);
                rowOperationTag.Add(extension);
                cm.logger.log("DEBUG", "CreateToperationsTagRow: Row with ea_guid: " + operationTag.ea_guid + " was added");


                return rowOperationTag;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateToperationsTagRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Builds t_operationparams with one query per operation, keyed by OperationID and guid.
        /// Only operations that produced a t_operation table reach this builder.
        /// </summary>
        private XElement CreateToperationParamsTable(List<OperationDTO> operationDTOList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateToperationParamsTable");

            XElement tableOperationParams = null;
            int operationParamsCounter = 0;
            try
            {
                tableOperationParams = new XElement(
                "Table",
                new XAttribute("name", "t_operationparams"));

                for (int i = 0; i < operationDTOList.Count; i++)
                {
                    List<OperationParamsDTO> operationParamsDTOList = ea.GetToperationParams(operationDTOList[i].OperationID, operationDTOList[i].ea_guid, connection);
                    foreach (OperationParamsDTO operationParams in operationParamsDTOList)
                    {
                        tableOperationParams.Add(CreateToperationParamsRow(operationParams));
                        operationParamsCounter++;
                    }
                }
                cm.logger.log("INFO", String.Format("CreateToperationParamsTable: {0} rows elements were added to table t_operationparams element", operationParamsCounter));
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateToperationParamsTable-Exception: " + e);
            }
            return tableOperationParams;
        }

        /// <summary>
        /// OperationID, Name and Const are mandatory. Calling ToString on a null Name throws, so
        /// such a parameter's row is dropped. The Extension maps OperationID to the operation's
        /// guid.
        /// </summary>
        private XElement CreateToperationParamsRow(OperationParamsDTO operationParams)
        {
            cm.logger.log("DEBUG", "Start CreateToperationParamsRow");
            try
            {
                XElement rowOperationParams = new XElement("Row");
                rowOperationParams.Add(CreateColumn("OperationID", operationParams.OperationID.ToString()));
                rowOperationParams.Add(CreateColumn("Name", operationParams.Name.ToString()));
                AddColumnIfNotNull(rowOperationParams, "Type", operationParams.Type);
                AddColumnIfNotNull(rowOperationParams, "Default", operationParams.Default);
                AddColumnIfNotNull(rowOperationParams, "Notes", operationParams.Notes);
                AddColumnIfNotNull(rowOperationParams, "Pos", operationParams.Pos?.ToString());
                rowOperationParams.Add(CreateColumn("Const", operationParams.Const.ToString()));
                AddColumnIfNotNull(rowOperationParams, "Style", operationParams.Style);
                AddColumnIfNotNull(rowOperationParams, "Kind", operationParams.Kind);
                AddColumnIfNotNull(rowOperationParams, "Classifier", operationParams.Classifier);
                AddColumnIfNotNull(rowOperationParams, "ea_guid", operationParams.ea_guid);
                AddColumnIfNotNull(rowOperationParams, "StyleEx", operationParams.StyleEx);


                XElement extension = GetExtension("OperationID", operationParams.operation_guid);
                rowOperationParams.Add(extension);
                cm.logger.log("DEBUG", "CreateToperationParamsRow: Row with ea_guid: " + operationParams.ea_guid + " was added");


                return rowOperationParams;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateToperationParamsRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Function generates xml table for t_connector
        /// </summary>
        /// <param name="objectsList"></param>
        /// <param name="connection"></param>
        private (XElement, HashSet<ConnectorDTO>) CreateTConnectorTable(List<ObjectDTO> objectsList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTConnectorTable");

            XElement tableConnector = null;
            // This query runs outside the try block. An exception here escapes to
            // GenerateSnapshotXml, which discards the whole document, unlike failures inside the
            // per-table builders.
            HashSet<ConnectorDTO> result = ea.GetConnectorsForPackage(objectsList, connection);
            try
            {
                tableConnector = new XElement(
                "Table",
                new XAttribute("name", "t_connector"));

                // One row per connector in set order. The same set is returned so the tag, tagged
                // value, constraint and xref builders cover exactly these connectors.
                foreach (ConnectorDTO connectorDTO in result)
                {
                    tableConnector.Add(CreateTConnectorRow(connectorDTO));
                }

                if (tableConnector.HasElements)
                {
                    cm.logger.log("INFO", String.Format("CreateTConnectorTable: {0} rows elements were added to table t_connectors", result.Count + 1));
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTConnectorTable-Exception: " + e);
            }
            return (tableConnector, result);
        }
        /// <summary>
        /// Connector_ID and the bool flags are mandatory. Nullable numeric fields use ?.ToString(),
        /// so a missing value passes null to AddColumnIfNotNull instead of throwing.
        /// </summary>
        private XElement CreateTConnectorRow(ConnectorDTO connector)
        {
            cm.logger.log("DEBUG", "Start CreateTConnectorRow");
            try
            {
                XElement rowConnector = new XElement("Row");
                rowConnector.Add(CreateColumn("Connector_ID", connector.Connector_ID.ToString()));
                AddColumnIfNotNull(rowConnector, "Name", connector.Name);
                AddColumnIfNotNull(rowConnector, "Direction", connector.Direction);
                AddColumnIfNotNull(rowConnector, "Notes", connector.Notes);
                AddColumnIfNotNull(rowConnector, "Connector_Type", connector.Connector_Type);
                AddColumnIfNotNull(rowConnector, "SubType", connector.SubType);
                AddColumnIfNotNull(rowConnector, "SourceCard", connector.SourceCard);
                AddColumnIfNotNull(rowConnector, "SourceAccess", connector.SourceAccess);
                AddColumnIfNotNull(rowConnector, "SourceElement", connector.SourceElement);
                AddColumnIfNotNull(rowConnector, "DestCard", connector.DestCard);
                AddColumnIfNotNull(rowConnector, "DestAccess", connector.DestAccess);
                AddColumnIfNotNull(rowConnector, "DestElement", connector.DestElement);
                AddColumnIfNotNull(rowConnector, "SourceRole", connector.SourceRole);
                AddColumnIfNotNull(rowConnector, "SourceRoleType", connector.SourceRoleType);
                AddColumnIfNotNull(rowConnector, "SourceRoleNote", connector.SourceRoleNote);
                AddColumnIfNotNull(rowConnector, "SourceContainment", connector.SourceContainment);
                rowConnector.Add(CreateColumn("SourceIsAggregate", connector.SourceIsAggregate.ToString()));
                rowConnector.Add(CreateColumn("SourceIsOrdered", connector.SourceIsOrdered.ToString()));
                AddColumnIfNotNull(rowConnector, "SourceQualifier", connector.SourceQualifier);
                AddColumnIfNotNull(rowConnector, "DestRole", connector.DestRole);
                AddColumnIfNotNull(rowConnector, "DestRoleType", connector.DestRoleType);
                AddColumnIfNotNull(rowConnector, "DestRoleNote", connector.DestRoleNote);
                AddColumnIfNotNull(rowConnector, "DestContainment", connector.DestContainment);
                AddColumnIfNotNull(rowConnector, "DestIsAggregate", connector.DestIsAggregate?.ToString());
                AddColumnIfNotNull(rowConnector, "DestIsOrdered", connector.DestIsOrdered?.ToString());
                AddColumnIfNotNull(rowConnector, "DestQualifier", connector.DestQualifier);
                AddColumnIfNotNull(rowConnector, "Start_Object_ID", connector.Start_Object_ID?.ToString());
                AddColumnIfNotNull(rowConnector, "End_Object_ID", connector.End_Object_ID?.ToString());
                AddColumnIfNotNull(rowConnector, "Top_Start_Label", connector.Top_Start_Label);
                AddColumnIfNotNull(rowConnector, "Top_Mid_Label", connector.Top_Mid_Label);
                AddColumnIfNotNull(rowConnector, "Top_End_Label", connector.Top_End_Label);
                AddColumnIfNotNull(rowConnector, "Btm_Start_Label", connector.Btm_Start_Label);
                AddColumnIfNotNull(rowConnector, "Btm_Mid_Label", connector.Btm_Mid_Label);
                AddColumnIfNotNull(rowConnector, "Btm_End_Label", connector.Btm_End_Label);
                AddColumnIfNotNull(rowConnector, "Start_Edge", connector.Start_Edge?.ToString());
                AddColumnIfNotNull(rowConnector, "End_Edge", connector.End_Edge?.ToString());
                AddColumnIfNotNull(rowConnector, "PtStartX", connector.PtStartX?.ToString());
                AddColumnIfNotNull(rowConnector, "PtStartY", connector.PtStartY?.ToString());
                AddColumnIfNotNull(rowConnector, "PtEndX", connector.PtEndX?.ToString());
                AddColumnIfNotNull(rowConnector, "PtEndY", connector.PtEndY?.ToString());
                AddColumnIfNotNull(rowConnector, "SeqNo", connector.SeqNo?.ToString());
                AddColumnIfNotNull(rowConnector, "HeadStyle", connector.HeadStyle?.ToString());
                AddColumnIfNotNull(rowConnector, "LineStyle", connector.LineStyle?.ToString());
                AddColumnIfNotNull(rowConnector, "RouteStyle", connector.RouteStyle?.ToString());
                AddColumnIfNotNull(rowConnector, "IsBold", connector.IsBold?.ToString());
                AddColumnIfNotNull(rowConnector, "LineColor", connector.LineColor?.ToString());
                AddColumnIfNotNull(rowConnector, "Stereotype", connector.Stereotype);
                AddColumnIfNotNull(rowConnector, "VirtualInheritance", connector.VirtualInheritance);
                AddColumnIfNotNull(rowConnector, "LinkAccess", connector.LinkAccess);
                AddColumnIfNotNull(rowConnector, "PDATA1", connector.PDATA1);
                AddColumnIfNotNull(rowConnector, "PDATA2", connector.PDATA2);
                AddColumnIfNotNull(rowConnector, "PDATA3", connector.PDATA3);
                AddColumnIfNotNull(rowConnector, "PDATA4", connector.PDATA4);
                AddColumnIfNotNull(rowConnector, "PDATA5", connector.PDATA5);
                AddColumnIfNotNull(rowConnector, "DiagramID", connector.DiagramID?.ToString());
                AddColumnIfNotNull(rowConnector, "ea_guid", connector.ea_guid);
                AddColumnIfNotNull(rowConnector, "SourceConstraint", connector.SourceConstraint);
                AddColumnIfNotNull(rowConnector, "DestConstraint", connector.DestConstraint);
                rowConnector.Add(CreateColumn("SourceIsNavigable", connector.SourceIsNavigable.ToString()));
                rowConnector.Add(CreateColumn("DestIsNavigable", connector.DestIsNavigable.ToString()));
                rowConnector.Add(CreateColumn("IsRoot", connector.IsRoot.ToString()));
                rowConnector.Add(CreateColumn("IsLeaf", connector.IsLeaf.ToString()));
                rowConnector.Add(CreateColumn("IsSpec", connector.IsSpec.ToString()));
                AddColumnIfNotNull(rowConnector, "SourceChangeable", connector.SourceChangeable);
                AddColumnIfNotNull(rowConnector, "DestChangeable", connector.DestChangeable);
                AddColumnIfNotNull(rowConnector, "SourceTS", connector.SourceTS);
                AddColumnIfNotNull(rowConnector, "DestTS", connector.DestTS);
                AddColumnIfNotNull(rowConnector, "StateFlags", connector.StateFlags);
                AddColumnIfNotNull(rowConnector, "ActionFlags", connector.ActionFlags);
                rowConnector.Add(CreateColumn("IsSignal", connector.IsSignal.ToString()));
                rowConnector.Add(CreateColumn("IsStimulus", connector.IsStimulus.ToString()));
                AddColumnIfNotNull(rowConnector, "DispatchAction", connector.DispatchAction);
                AddColumnIfNotNull(rowConnector, "Target2", connector.Target2?.ToString());
                AddColumnIfNotNull(rowConnector, "StyleEx", connector.StyleEx);
                AddColumnIfNotNull(rowConnector, "SourceStereotype", connector.SourceStereotype);
                AddColumnIfNotNull(rowConnector, "DestStereotype", connector.DestStereotype);
                AddColumnIfNotNull(rowConnector, "SourceStyle", connector.SourceStyle);
                AddColumnIfNotNull(rowConnector, "DestStyle", connector.DestStyle);
                AddColumnIfNotNull(rowConnector, "EventFlags", connector.EventFlags);



                // The Extension pairs the numeric endpoint ids with the endpoint guids. If either
                // guid is null, the attribute throws and the connector row is dropped.
                Dictionary<string, string> atributesDict = new Dictionary<string, string>
                {
                    { "Start_Object_ID", connector.Start_ea_guid },
                    { "End_Object_ID", connector.End_ea_guid }
                };
                XElement extension = GetExtension(atributesDict);
                rowConnector.Add(extension);
                cm.logger.log("DEBUG", "CreateTConnectorRow: Row with ea_guid: " + connector.ea_guid + " was added");


                return rowConnector;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTConnectorRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Function generates xml table for t_diagramlinks
        /// </summary>
        /// <param name="diagramDTOsList"></param>
        /// <param name="connection"></param>
        private XElement CreateTDiagramLinksTable(List<DiagramDTO> diagramDTOsList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTDiagramLinksTable");

            XElement tableDiagramLinks = null;
            try
            {
                tableDiagramLinks = new XElement(
                "Table",
                new XAttribute("name", "t_diagramlinks"));

                // Link rows are fetched per diagram by Diagram_ID, across every diagram t_diagram
                // collected, and written in diagram order.
                foreach (DiagramDTO diagramDTO in  diagramDTOsList)
                {
                        List<DiagramLinksDTO> diagramLinksDTOs = ea.GetDiagramLinks(diagramDTO.Diagram_ID, connection);
                        foreach(DiagramLinksDTO diagramLinksDTO in diagramLinksDTOs)
                        {
                            tableDiagramLinks.Add(CreateTDiagramLinksRow(diagramLinksDTO));
                        }
                }

                if (tableDiagramLinks.HasElements)
                {
                    cm.logger.log("INFO", String.Format("CreateTDiagramLinksTable: {0} rows elements were added to table t_diagramlinks", diagramDTOsList.Count + 1));
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTDiagramLinksTable-Exception: " + e);
            }
            return tableDiagramLinks;
        }

        /// <summary>
        /// DiagramID and ConnectorID are mandatory. The Extension carries both the diagram and
        /// connector guids from the DTO, and a null in either drops the row.
        /// </summary>
        private XElement CreateTDiagramLinksRow(DiagramLinksDTO diagramLinks)
        {
            cm.logger.log("DEBUG", "Start CreateTDiagramLinksRow");
            try
            {
                XElement rowDiagramLinks = new XElement("Row");
                rowDiagramLinks.Add(CreateColumn("DiagramID", diagramLinks.DiagramID.ToString()));
                rowDiagramLinks.Add(CreateColumn("ConnectorID", diagramLinks.ConnectorID.ToString()));
                AddColumnIfNotNull(rowDiagramLinks, "Geometry", diagramLinks.Geometry);
                AddColumnIfNotNull(rowDiagramLinks, "Style", diagramLinks.Style);
                AddColumnIfNotNull(rowDiagramLinks, "Hidden", diagramLinks.Hidden.ToString());
                AddColumnIfNotNull(rowDiagramLinks, "Path", diagramLinks.Path);
                AddColumnIfNotNull(rowDiagramLinks, "Instance_ID", diagramLinks.Instance_ID.ToString());

                Dictionary<string, string> atributesDict = new Dictionary<string, string>
                {
                    { "DiagramID", diagramLinks.Diagram_ea_guid },
                    { "ConnectorID", diagramLinks.Connector_ea_guid }
                };
                XElement extension = GetExtension(atributesDict);
                rowDiagramLinks.Add(extension);
                cm.logger.log("DEBUG", String.Format("CreateTDiagramLinksRow: Row with Instance_ID: {0} was added", diagramLinks.Instance_ID));


                return rowDiagramLinks;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTDiagramLinksRow-Exception: " + e);
                return null;
            }
        }

        private XElement CreateTConnectorTagTable(HashSet<ConnectorDTO> connectorDTOsList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTConnectorTagTable");

            XElement tableConnectorTag = null;
            try
            {
                tableConnectorTag = new XElement(
                "Table",
                new XAttribute("name", "t_connectortag"));

                foreach (ConnectorDTO connectorDTO in connectorDTOsList)
                {
                    // Tags are fetched per connector by its numeric Connector_ID. Each record
                    // becomes one row.
                    List<ConnectorTagDTO> connectorTagDTOsList = ea.GetConnectorTag(connectorDTO.Connector_ID, connection);
                    foreach(ConnectorTagDTO connectorTagDTO in connectorTagDTOsList)
                    {
                        tableConnectorTag.Add(CreateTConnectorTagRow(connectorTagDTO));
                    }
                }

                if (tableConnectorTag.HasElements)
                {
                    cm.logger.log("INFO", String.Format("CreateTConnectorTagTable: {0} rows elements were added to table t_connectortag", connectorDTOsList.Count + 1));
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTConnectorTagTable-Exception: " + e);
            }
            return tableConnectorTag;
        }

        /// <summary>
        /// PropertyID and ElementID are mandatory. The Extension maps ElementID to the connector's
        /// guid taken from the tag record, and a null guid drops the row.
        /// </summary>
        private XElement CreateTConnectorTagRow(ConnectorTagDTO connectorTag)
        {
            cm.logger.log("DEBUG", "Start CreateTConnectorTagRow");
            try
            {
                XElement rowConnectorTag = new XElement("Row");
                rowConnectorTag.Add(CreateColumn("PropertyID", connectorTag.PropertyID.ToString()));
                rowConnectorTag.Add(CreateColumn("ElementID", connectorTag.ElementID.ToString()));
                AddColumnIfNotNull(rowConnectorTag, "Property", connectorTag.Property);
                AddColumnIfNotNull(rowConnectorTag, "VALUE", connectorTag.VALUE);
                AddColumnIfNotNull(rowConnectorTag, "NOTES", connectorTag.NOTES);
                AddColumnIfNotNull(rowConnectorTag, "ea_guid", connectorTag.ea_guid);

                XElement extension = GetExtension("ElementID", connectorTag.Element_ea_guid);
                rowConnectorTag.Add(extension);
                cm.logger.log("DEBUG", String.Format("CreateTConnectorTagRow: Row with ElementID: {0} was added", connectorTag.ElementID));


                return rowConnectorTag;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTConnectorTagRow-Exception: " + e);
                return null;
            }
        }


        private XElement CreateTtaggedValueTable(HashSet<ConnectorDTO> connectorDTOsList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTtaggedValueTable");

            XElement tableTaggedValue = null;
            try
            {
                tableTaggedValue = new XElement(
                "Table",
                new XAttribute("name", "t_taggedvalue"));

                foreach (ConnectorDTO connectorDTO in connectorDTOsList)
                {
                    // The connector's guid is read back from t_connector by its Connector_ID, and
                    // the tagged values are then fetched by that guid. This costs two queries per
                    // connector.
                    string connectorGuid = ea.GetColumnAttributeFromTable("t_connector", "ea_guid", "Connector_ID", connectorDTO.Connector_ID.ToString(), connection);
                    List<TaggedValueDTO> taggedValueDTOsList = ea.GetTaggedValue(connectorGuid, connection);
                    foreach (TaggedValueDTO taggedValueDTO in taggedValueDTOsList)
                    {
                        tableTaggedValue.Add(CreateTtaggedValueRow(taggedValueDTO));
                    }
                }

                if (tableTaggedValue.HasElements)
                {
                    cm.logger.log("INFO", String.Format("CreateTtaggedValueTable: {0} rows elements were added to table t_taggedvalue", connectorDTOsList.Count + 1));
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTtaggedValueTable-Exception: " + e);
            }
            return tableTaggedValue;
        }

        /// <summary>
        /// PropertyID and ElementID are already text and mandatory. The Extension is written empty,
        /// so every row still ends with an Extension element.
        /// </summary>
        private XElement CreateTtaggedValueRow(TaggedValueDTO taggedValue)
        {
            cm.logger.log("DEBUG", "Start CreateTtaggedValueRow");
            try
            {
                XElement rowTaggedValue = new XElement("Row");
                rowTaggedValue.Add(CreateColumn("PropertyID", taggedValue.PropertyID));
                rowTaggedValue.Add(CreateColumn("ElementID", taggedValue.ElementID));
                AddColumnIfNotNull(rowTaggedValue, "BaseClass", taggedValue.BaseClass);
                AddColumnIfNotNull(rowTaggedValue, "TagValue", taggedValue.TagValue);
                AddColumnIfNotNull(rowTaggedValue, "Notes", taggedValue.Notes);
                XElement extension = new XElement("Extension");
                rowTaggedValue.Add(extension);
                cm.logger.log("DEBUG", "CreateTtaggedValueRow: Row with ElementID: " + taggedValue.ElementID + " was added");


                return rowTaggedValue;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTtaggedValueRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Builds t_objectscenarios with one query per listed object, without the positive-id
        /// filter used for properties, files and requires.
        /// </summary>
        private XElement CreateTObjectScenariosTable(List<ObjectDTO> objectsDTOList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectScenariosTable");

            XElement tableobjectScenario = null;
            try
            {
                tableobjectScenario = new XElement(
                "Table",
                new XAttribute("name", "t_objectscenarios"));

                foreach (ObjectDTO currentObjectDTO in objectsDTOList)
                {
                    List<ObjectScenariosDTO> objectsScenariosDTOsList = ea.GetObjectScenarios(currentObjectDTO.Object_ID, connection);
                    foreach (ObjectScenariosDTO currentObjectScenariosDTO in objectsScenariosDTOsList)
                    {
                        tableobjectScenario.Add(CreateTObjectScenariosRow(currentObjectScenariosDTO));
                    }
                }

                if (tableobjectScenario.HasElements)
                {
                    cm.logger.log("INFO", "CreateTObjectScenariosTable: rows elements were added to table t_taggedvalue");
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTObjectScenariosTable-Exception: " + e);
            }
            return tableobjectScenario;
        }

        /// <summary>
        /// Object_ID and Scenario are mandatory. The Extension maps Object_ID to the owning
        /// object's guid, and a null guid drops the row.
        /// </summary>
        private XElement CreateTObjectScenariosRow(ObjectScenariosDTO objectScenarios)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectScenariosRow");
            try
            {
                XElement rowObjectScenario = new XElement("Row");
                rowObjectScenario.Add(CreateColumn("Object_ID", objectScenarios.Object_ID.ToString()));
                rowObjectScenario.Add(CreateColumn("Scenario", objectScenarios.Scenario));
                AddColumnIfNotNull(rowObjectScenario, "ScenarioType", objectScenarios.ScenarioType);
                AddColumnIfNotNull(rowObjectScenario, "EValue", objectScenarios.EValue.ToString());
                AddColumnIfNotNull(rowObjectScenario, "Notes", objectScenarios.Notes);
                AddColumnIfNotNull(rowObjectScenario, "XMLContent", objectScenarios.XMLContent);
                AddColumnIfNotNull(rowObjectScenario, "ea_guid", objectScenarios.ea_guid);

                XElement extension = GetExtension("Object_ID", objectScenarios.Object_ea_guid);
                rowObjectScenario.Add(extension);
                cm.logger.log("DEBUG", String.Format("CreateTObjectScenariosRow: Row with Object_ID: {0} was added", objectScenarios.Object_ID));


                return rowObjectScenario;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTObjectScenariosRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Builds t_objectconstraint with one query per listed object. Each constraint record
        /// becomes one row.
        /// </summary>
        private XElement CreateTConstraintTable(List<ObjectDTO> objectsDTOList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTConstraintTable");

            XElement tableobjectConstraint = null;
            try
            {
                tableobjectConstraint = new XElement(
                "Table",
                new XAttribute("name", "t_objectconstraint"));

                foreach (ObjectDTO currentObjectDTO in objectsDTOList)
                {
                    List<ObjectConstraintDTO> objectsConstraintDTOsList = ea.GetObjectConstraint(currentObjectDTO.Object_ID, connection);
                    foreach (ObjectConstraintDTO currentObjectConstraintDTO in objectsConstraintDTOsList)
                    {
                        tableobjectConstraint.Add(CreateTObjectConstraintRow(currentObjectConstraintDTO));
                    }
                }

                if (tableobjectConstraint.HasElements)
                {
                    cm.logger.log("INFO", "CreateTConstraintTable: rows elements were added to table t_objectconstraint");
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTConstraintTable-Exception: " + e);
            }
            return tableobjectConstraint;
        }

        /// <summary>
        /// Object_ID, Constraint and ConstraintType are mandatory, so a constraint missing its text
        /// or type is dropped. The Extension carries the owner's guid.
        /// </summary>
        private XElement CreateTObjectConstraintRow(ObjectConstraintDTO objectConstraint)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectConstraintRow");
            try
            {
                XElement rowObjectConstraint = new XElement("Row");
                rowObjectConstraint.Add(CreateColumn("Object_ID", objectConstraint.Object_ID.ToString()));
                rowObjectConstraint.Add(CreateColumn("Constraint", objectConstraint.Constraint));
                rowObjectConstraint.Add(CreateColumn("ConstraintType", objectConstraint.ConstraintType));
                AddColumnIfNotNull(rowObjectConstraint, "Weight", objectConstraint.Weight.ToString());
                AddColumnIfNotNull(rowObjectConstraint, "Notes", objectConstraint.Notes);
                AddColumnIfNotNull(rowObjectConstraint, "Status", objectConstraint.Status);

                XElement extension = GetExtension("Object_ID", objectConstraint.Object_ea_guid);
                rowObjectConstraint.Add(extension);
                cm.logger.log("DEBUG", String.Format("CreateTObjectConstraintRow: Row with Object_ID: {0} was added", objectConstraint.Object_ID));


                return rowObjectConstraint;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTObjectConstraintRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Documents are looked up by each object's guid, so an object without a guid still
        /// triggers a query with whatever value it holds.
        /// </summary>
        private XElement CreateTDocumentTable(List<ObjectDTO> objectsDTOList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTDocumentTable");

            XElement tableDocument = null;
            try
            {
                tableDocument = new XElement(
                "Table",
                new XAttribute("name", "t_document"));

                foreach (ObjectDTO currentObjectDTO in objectsDTOList)
                {
                    List<DocumentDTO> documentDTOsList = ea.GetDocumentTable(currentObjectDTO.ea_guid, connection);
                    foreach (DocumentDTO currentDocumentDTO in documentDTOsList)
                    {
                        tableDocument.Add(CreateTDocumentRow(currentDocumentDTO));
                    }
                }

                if (tableDocument.HasElements)
                {
                    cm.logger.log("INFO", "CreateTConstraintTable: rows elements were added to table t_document");
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTDocumentTable-Exception: " + e);
            }
            return tableDocument;
        }

        /// <summary>
        /// DocID, ElementID and ElementType are mandatory. This row has no Extension element,
        /// because ElementID already comes from the record as written.
        /// </summary>
        private XElement CreateTDocumentRow(DocumentDTO documentDTO)
        {
            cm.logger.log("DEBUG", "Start CreateTDocumentRow");
            try
            {
                XElement rowDocument = new XElement("Row");
                rowDocument.Add(CreateColumn("DocID", documentDTO.DocID));
                AddColumnIfNotNull(rowDocument, "DocName", documentDTO.DocName);
                AddColumnIfNotNull(rowDocument, "Notes", documentDTO.Notes);
                AddColumnIfNotNull(rowDocument, "Style", documentDTO.Style);
                rowDocument.Add(CreateColumn("ElementID", documentDTO.ElementID));
                rowDocument.Add(CreateColumn("ElementType", documentDTO.ElementType));
                AddColumnIfNotNull(rowDocument, "StrContent", documentDTO.StrContent);
                // Binary content is written as base64 text in an ordinary value attribute.
                // Example: bytes 0x01 0x02 0x03 become "AQID". A null BinContent leaves the column
                // out.
                if (documentDTO.BinContent != null) {
                    AddColumnIfNotNull(rowDocument, "BinContent", Convert.ToBase64String(documentDTO.BinContent));
                }          
                AddColumnIfNotNull(rowDocument, "DocType", documentDTO.DocType);
                AddColumnIfNotNull(rowDocument, "Author", documentDTO.Author);
                AddColumnIfNotNull(rowDocument, "Version", documentDTO.Version);
                AddColumnIfNotNull(rowDocument, "IsActive", documentDTO.IsActive.ToString());
                AddColumnIfNotNull(rowDocument, "Sequence", documentDTO.Sequence.ToString());
                AddColumnIfNotNull(rowDocument, "DocDate", documentDTO.DocDate.ToString());


                cm.logger.log("DEBUG", "CreateTDocumentRow: Row with DocID: " + documentDTO.DocID + " was added");


                return rowDocument;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTDocumentRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Builds t_objectproblems with one query per listed object. Each problem record becomes
        /// one row.
        /// </summary>
        private XElement CreateTObjectProblemsTable(List<ObjectDTO> objectsDTOList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectProblemsTable");

            XElement tableObjectProblems = null;
            try
            {
                tableObjectProblems = new XElement(
                "Table",
                new XAttribute("name", "t_objectproblems"));

                foreach (ObjectDTO currentObjectDTO in objectsDTOList)
                {
                    List<ObjectProblemsDTO> objectProblemsDTOsList = ea.GetObjectProblemsTable(currentObjectDTO.Object_ID, connection);
                    foreach (ObjectProblemsDTO objectProblemsDTO in objectProblemsDTOsList)
                    {
                        tableObjectProblems.Add(CreateTObjectProblemsRow(objectProblemsDTO));
                    }
                }

                if (tableObjectProblems.HasElements)
                {
                    cm.logger.log("INFO", "CreateTConstraintTable: rows elements were added to table t_objectproblems");
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTObjectProblemsTable-Exception: " + e);
            }
            return tableObjectProblems;
        }

        /// <summary>
        /// Object_ID, Problem and ProblemType are mandatory. The Extension carries the owner's
        /// guid, and a null guid drops the row.
        /// </summary>
        private XElement CreateTObjectProblemsRow(ObjectProblemsDTO objectProblemsDTO)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectProblemsRow");
            try
            {
                XElement rowObjectProblems = new XElement("Row");
                rowObjectProblems.Add(CreateColumn("Object_ID", objectProblemsDTO.Object_ID.ToString()));
                rowObjectProblems.Add(CreateColumn("Problem", objectProblemsDTO.Problem));
                rowObjectProblems.Add(CreateColumn("ProblemType", objectProblemsDTO.ProblemType));
                AddColumnIfNotNull(rowObjectProblems, "DateReported", objectProblemsDTO.DateReported);
                AddColumnIfNotNull(rowObjectProblems, "Status", objectProblemsDTO.Status);
                AddColumnIfNotNull(rowObjectProblems, "ProblemNotes", objectProblemsDTO.ProblemNotes);
                AddColumnIfNotNull(rowObjectProblems, "ReportedBy", objectProblemsDTO.ReportedBy);
                AddColumnIfNotNull(rowObjectProblems, "ResolvedBy", objectProblemsDTO.ResolvedBy);
                AddColumnIfNotNull(rowObjectProblems, "DateResolved", objectProblemsDTO.DateResolved);
                AddColumnIfNotNull(rowObjectProblems, "Version", objectProblemsDTO.Version);
                AddColumnIfNotNull(rowObjectProblems, "ResolverNotes", objectProblemsDTO.ResolverNotes);
                AddColumnIfNotNull(rowObjectProblems, "Priority", objectProblemsDTO.Priority);
                AddColumnIfNotNull(rowObjectProblems, "Severity", objectProblemsDTO.Severity);

                XElement extension = GetExtension("Object_ID", objectProblemsDTO.Object_ea_guid);
                rowObjectProblems.Add(extension);
                cm.logger.log("DEBUG", String.Format("CreateTObjectProblemsRow: Row with Object_ID: {0} was added", objectProblemsDTO.Object_ID));


                return rowObjectProblems;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTObjectProblemsRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Builds t_objecttests with one query per listed object. Each test record becomes one row.
        /// </summary>
        private XElement CreateTObjectTestsTable(List<ObjectDTO> objectsDTOList, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectTestsTable");

            XElement tableObjectTests = null;
            try
            {
                tableObjectTests = new XElement(
                "Table",
                new XAttribute("name", "t_objecttests"));

                foreach (ObjectDTO currentObjectDTO in objectsDTOList)
                {
                    List<ObjectTestsDTO> objectTestsDTOsList = ea.GetObjectTestTable(currentObjectDTO.Object_ID, connection);
                    foreach (ObjectTestsDTO objectTestsDTO in objectTestsDTOsList)
                    {
                        tableObjectTests.Add(CreateTObjectTestRow(objectTestsDTO));
                    }
                }

                if (tableObjectTests.HasElements)
                {
                    cm.logger.log("INFO", "CreateTConstraintTable: rows elements were added to table t_objecttests");
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTObjectTestsTable-Exception: " + e);
            }
            return tableObjectTests;
        }

        /// <summary>
        /// Object_ID, Test and TestClass are mandatory. The Extension maps Object_ID to the owning
        /// object's guid.
        /// </summary>
        private XElement CreateTObjectTestRow(ObjectTestsDTO objectTestsDTO)
        {
            cm.logger.log("DEBUG", "Start CreateTObjectTestRow");
            try
            {
                XElement rowObjectTests = new XElement("Row");
                rowObjectTests.Add(CreateColumn("Object_ID", objectTestsDTO.Object_ID.ToString()));
                rowObjectTests.Add(CreateColumn("Test", objectTestsDTO.Test));
                rowObjectTests.Add(CreateColumn("TestClass", objectTestsDTO.TestClass.ToString()));
                AddColumnIfNotNull(rowObjectTests, "TestType", objectTestsDTO.TestType);
                AddColumnIfNotNull(rowObjectTests, "Notes", objectTestsDTO.Notes);
                AddColumnIfNotNull(rowObjectTests, "InputData", objectTestsDTO.InputData);
                AddColumnIfNotNull(rowObjectTests, "AcceptanceCriteria", objectTestsDTO.AcceptanceCriteria);
                AddColumnIfNotNull(rowObjectTests, "Status", objectTestsDTO.Status);
                AddColumnIfNotNull(rowObjectTests, "DateRun", objectTestsDTO.DateRun.ToString());
                AddColumnIfNotNull(rowObjectTests, "Results", objectTestsDTO.Results);
                AddColumnIfNotNull(rowObjectTests, "RunBy", objectTestsDTO.RunBy);
                AddColumnIfNotNull(rowObjectTests, "CheckBy", objectTestsDTO.CheckBy);

                XElement extension = GetExtension("Object_ID", objectTestsDTO.Object_ea_guid);
                rowObjectTests.Add(extension);
                cm.logger.log("DEBUG", String.Format("CreateTObjectTestRow: Row with Object_ID: {0} was added", objectTestsDTO.Object_ID));


                return rowObjectTests;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTObjectTestRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Function generates xml table for t_connectorconstraint
        /// </summary>
        /// <param name="connectorDTOList"></param>
        /// <param name="connection"></param>
        private XElement CreateTconnectorConstraintTable(HashSet<ConnectorDTO> connectorDTOList, IDbConnection connection)
        {
            // Constraints are fetched per connector by its numeric Connector_ID, covering exactly
            // the connectors in the set.
            cm.logger.log("DEBUG", "Start CreateTconnectorConstraintTable");

            XElement tableConnectorConstraint = null;
            try
            {
                tableConnectorConstraint = new XElement(
                "Table",
                new XAttribute("name", "t_connectorconstraint"));

                foreach (ConnectorDTO currentConnectorDTO in connectorDTOList)
                {
                    List<ConnectorConstraintDTO> connectorConstraintDTOsList = ea.GetConnectorConstraintTable(currentConnectorDTO.Connector_ID, connection);
                    foreach (ConnectorConstraintDTO connectorConstraintDTO in connectorConstraintDTOsList)
                    {
                        tableConnectorConstraint.Add(CreateTConnectorConstraintRow(connectorConstraintDTO));
                    }
                }

                if (tableConnectorConstraint.HasElements)
                {
                    cm.logger.log("INFO", "CreateTConstraintTable: rows elements were added to table t_connectorconstraint");
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTconnectorConstraintTable-Exception: " + e);
            }
            return tableConnectorConstraint;
        }

        /// <summary>
        /// ConnectorID, Constraint and ConstraintType are mandatory. The Extension maps ConnectorID
        /// to the connector's guid, and a null guid drops the row.
        /// </summary>
        private XElement CreateTConnectorConstraintRow(ConnectorConstraintDTO connectorConstraintDTO)
        {
            cm.logger.log("DEBUG", "Start CreateTConnectorConstraintRow");
            try
            {
                XElement rowConnectorConstraint = new XElement("Row");
                rowConnectorConstraint.Add(CreateColumn("ConnectorID", connectorConstraintDTO.ConnectorID.ToString()));
                rowConnectorConstraint.Add(CreateColumn("Constraint", connectorConstraintDTO.Constraint));
                rowConnectorConstraint.Add(CreateColumn("ConstraintType", connectorConstraintDTO.ConstraintType.ToString()));
                AddColumnIfNotNull(rowConnectorConstraint, "Notes", connectorConstraintDTO.Notes);

                XElement extension = GetExtension("ConnectorID", connectorConstraintDTO.Connector_ea_guid);
                rowConnectorConstraint.Add(extension);
                cm.logger.log("DEBUG", "CreateTConnectorConstraintRow: Row with ConnectorID: " + connectorConstraintDTO.Connector_ea_guid + " was added");


                return rowConnectorConstraint;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "CreateTConnectorConstraintRow-Exception: " + e);
                return null;
            }
        }

        /// <summary>
        /// Chooses the object Extension from three cases. With no father guid, the object is
        /// treated as a root and gets only PDATA1 set to its own guid. A package gets Package_ID
        /// (father guid) plus PDATA1. Any other object gets Package_ID, plus ParentID when its
        /// ParentID is positive.
        /// </summary>
        private XElement GetExtension(string fatherGuid, ObjectDTO objectDTO, IDbConnection connection)
        {
            XElement extension = new XElement("Extension");

            //Verify if objectDTO is a root element
            if(String.IsNullOrEmpty(fatherGuid))
            {
                extension.Add(new XAttribute("PDATA1", objectDTO.ea_guid));     
            }
            else if(!string.IsNullOrEmpty(fatherGuid) && objectDTO.Object_Type == "Package")
            {
                extension.Add(new XAttribute("Package_ID", fatherGuid));
                extension.Add(new XAttribute("PDATA1", objectDTO.ea_guid));
            }
            else if(!string.IsNullOrEmpty(fatherGuid) && objectDTO.Object_Type != "Package")
            {
                extension.Add(new XAttribute("Package_ID", fatherGuid));
                if(objectDTO.ParentID > 0)
                {
                    // Example: a class with ParentID 12 triggers a lookup of object 12's guid. A
                    // null answer throws, and the exception propagates to CreateTObjectRow's
                    // catch, which drops the row.
                    extension.Add(new XAttribute("ParentID", ea.GetGuidFromObjectId((int)objectDTO.ParentID, connection)));
                }
            }

            return extension;
        }

        private XElement GetExtension(DiagramDTO diagramDTO, IDbConnection connection)
        {
            XElement extension = new XElement("Extension");
            // The package guid is looked up by the diagram's Package_ID. A null answer throws
            // inside XAttribute, and the exception reaches CreateTDiagramRow, which drops the row.
            extension.Add(new XAttribute("Package_ID", ea.GetColumnAttributeFromTable("t_package", "ea_guid", "Package_ID",  diagramDTO.Package_ID.ToString(), connection)));
            if (diagramDTO.ParentID > 0)
            {
                // ParentID is written only when positive, using the guid already stored on the
                // DTO, so no query is needed for it.
                extension.Add(new XAttribute("ParentID", diagramDTO.ParentGuid));
            }
            return extension;
        }
        private XElement GetExtension(String attributetype, String parentGuid)
        {
            XElement extension = new XElement("Extension");
            // A null guid throws ArgumentNullException here. Every row builder that calls this
            // relies on its own catch to drop the row.
            extension.Add(new XAttribute(attributetype, parentGuid));
            return extension;
        }
        private XElement GetExtension(Dictionary<string, string> attributesDict)
        {
            XElement extension = new XElement("Extension");
            foreach (KeyValuePair<string, string> elementProperty in attributesDict)
            {
                // Each entry becomes one attribute. A null value throws, so one missing guid drops
                // the whole row rather than only that attribute.
                extension.Add(new XAttribute(elementProperty.Key, elementProperty.Value));
            }
            return extension;
        }

        /// <summary>
        /// HELPER FUNCTIONS
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>

        private XElement CreateColumn(String name, String value)
        {
            // Every column is an empty element with name and value attributes. XAttribute throws
            // on a null value, so a null passed here propagates to the calling row builder's
            // catch, and that row is dropped.
            return new XElement("Column", new XAttribute("name", name), new XAttribute("value", value));
        }
        private XElement CreateBinColumn(String binContent)
        {
            // Unlike CreateColumn, this puts the text inside the element. It declares the dt
            // prefix for the urn:schemas-microsoft-com:datatypes namespace and marks the content
            // with dt:dt set to bin.base64.
            return new XElement("Column",
                new XAttribute("name", "BinContent"),
                new XAttribute(XNamespace.Xmlns + "dt", "urn:schemas-microsoft-com:datatypes"),
                new XAttribute(XNamespace.Get("urn:schemas-microsoft-com:datatypes") + "dt", "bin.base64"),
                binContent
                );
        }
    }
}
