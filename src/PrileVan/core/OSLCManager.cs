/*
 * Talks to an OSLC HTTP API at cm.EA_API_ENDPOINT and ties its answers back to the database. Login
 * posts the credentials built by GetRequestContent and stores the returned useridentifier in
 * cm.OSLC_USER_IDENTIFIER. Every later request (query, logout, diagram image, element creation)
 * sends that value in its query string or in an "OSLC" Authorization header, so they all depend on
 * a successful login first; KeepSessionAliveAndLogin logs in again when its query is refused.
 * GetNodeFromXML is the shared helper that pulls one namespaced node out of a response. Each call
 * builds its own HttpClient and blocks on the async send.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Xml;
using PrileVan.model;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Drawing;

namespace PrileVan.core
{
    class OSLCManager
    {
        /// <summary>
        /// Shared state: OSLC_USER_IDENTIFIER is written by login and read by every request in this
        /// class.
        /// </summary>
        private readonly ConfigManager cm;
        private readonly DatabaseManager dbm;
        private readonly EAManager ea;

        /// <summary>
        /// cm is passed by ref but only copied into the field and never reassigned, so it behaves
        /// like a normal by-value reference.
        /// </summary>
        public OSLCManager(ref ConfigManager cm, DatabaseManager dbm, EAManager ea)
        {
            this.cm = cm;
            this.dbm = dbm;
            this.ea = ea;
        }


        /// <summary>
        /// Returns the new useridentifier, or null when there are no credentials or the status is
        /// not a success. If a success response has no ss:useridentifier node, GetNodeFromXML
        /// returns null and reading InnerText throws; that is caught here and rethrown as a bare
        /// Exception.
        /// </summary>
        private string LoginAndGetUserAutheticationOSLC()
        {
            cm.logger.log("DEBUG", "Start LoginAndGetUserAutheticationOSLC");

            try
            {
                string xmlIdUserAuth = null;
                string request = GetRequestContent();

                if (!string.IsNullOrEmpty(request))
                {
                    HttpClient client = new HttpClient();
                    // The body is plain text in the form uid=...;pwd=...; as built by
                    // GetRequestContent.
                    HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, cm.EA_API_ENDPOINT + "/oslc/am/login/");
                    StringContent content = new StringContent(request, null, "text/plain");
                    httpRequestMessage.Content = content;


                    HttpResponseMessage result = client.SendAsync(httpRequestMessage).GetAwaiter().GetResult();

                    if (result.IsSuccessStatusCode)
                    {
                        var readTask = result.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        xmlIdUserAuth = this.GetNodeFromXML(readTask, "useridentifier", "ss", "http://www.sparxsystems.com.au/oslc_am#").InnerText;
                        cm.logger.log("INFO", "Get useridentifier security successfully");
                        // Storing the value in cm makes it visible to every later request,
                        // including those from other methods.
                        cm.OSLC_USER_IDENTIFIER = xmlIdUserAuth;
                    }
                    else
                    {
                        cm.logger.log("ERROR", "OSLC login failed. Status code: " + result.StatusCode);
                    }
                }
                // This null check covers all three failure paths: no credentials, a failed status,
                // and an empty node text.
                if (string.IsNullOrEmpty(xmlIdUserAuth))
                {
                    cm.logger.log("INFO", "LoginAndGetUserAutheticationOSLC: useridentifier is null");
                }
                return xmlIdUserAuth;

            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "LoginAndGetUserAutheticationOSLC-Exception creating the element: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
                throw new Exception();
            }
        }

        /// <summary>
        /// Builds a login body only when EA_AUTH_TYPE is exactly "USERNAME" (case-sensitive ==) and
        /// both the username and password are non-empty. For example, user a with password b gives
        /// "uid=a;pwd=b;". Any other case returns null, and the login then skips the HTTP call.
        /// </summary>
        private string GetRequestContent()
        {
            cm.logger.log("DEBUG", "Start GetRequestContent");

            try
            {
                string requestContent = null;

                if (cm.EA_AUTH_TYPE == "USERNAME")
                {
                    if (!string.IsNullOrEmpty(cm.EA_USERNAME)
                    && !string.IsNullOrEmpty(cm.EA_PASSWORD))
                    {
                        requestContent = "uid=" + cm.EA_USERNAME + ";pwd=" + cm.EA_PASSWORD +";";
                    }
                    else
                    {
                        cm.logger.log("ERROR", "LoginAndGetUserAutheticationOSLC EA_USERNAME or EMAIL_PASSWORD are empty, please fill it to use OSLC API");
                    }
                }
                else
                {
                    cm.logger.log("INFO", "LoginAndGetUserAutheticationOSLC: If you want to use OSLC API, please fill EA_USERNAME and EMAIL_PASSWORD");
                }

                return requestContent;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "GetRequestContent-Exception creating the element: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
                throw new Exception();
            }
        }


        /// <summary>
        /// GETs the query capability and turns each rdfs:member into a dictionary that maps the
        /// local names of its oslc_am:Resource children to their text. Returns null when the status
        /// is not a success or when an exception occurs; exceptions are logged and not rethrown. A
        /// returned list, even an empty one, means the call succeeded.
        /// </summary>
        public List<Dictionary<string, string>> KeepSessionAliveAndLogin()
        {
            cm.logger.log("DEBUG", "Start KeepSessionAliveAndLogin");
            XNamespace rdf = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
            XNamespace rdfs = "http://www.w3.org/2000/01/rdf-schema#";
            XNamespace dcterms = "http://purl.org/dc/terms/";
            XNamespace ss = "http://www.sparxsystems.com.au/oslc_am#";
            XNamespace oslc_am = "http://open-services.net/ns/am#";
            // Stays null unless the response succeeds, so callers can tell failure (null) from an
            // empty result.
            List<Dictionary<string, string>> resultsList = null;

            try
            {
                HttpClient client = new HttpClient();
                HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, cm.EA_API_ENDPOINT + "/oslc/am/qc/?useridentifier=" + cm.OSLC_USER_IDENTIFIER);
                httpRequestMessage.Headers.Add("Authorization", "OSLC "+ cm.OSLC_USER_IDENTIFIER);

                var result = client.SendAsync(httpRequestMessage).GetAwaiter().GetResult();

                if (result.IsSuccessStatusCode)
                {

                    resultsList = new List<Dictionary<string, string>>();

                    var xmlString = result.Content.ReadAsStringAsync().GetAwaiter().GetResult();

                    XDocument doc = XDocument.Parse(xmlString);

                    foreach (XElement memberElement in doc.Descendants(rdfs + "member"))
                    {
                        Dictionary<string, string> dictionarysNodes = new Dictionary<string, string>();
                        XElement item = memberElement.Element(oslc_am + "Resource");
                        if (item != null)
                        {
                            foreach (XElement childElement in item.Elements())
                            {
                                string childName = childElement.Name.LocalName;
                                string childValue = childElement.Value;

                                // The indexer overwrites, so when a child name repeats the last
                                // value wins.
                                dictionarysNodes[childName] = childValue;
                            }

                        }
                        // A member without a Resource child still adds an empty dictionary, so the
                        // list count equals the member count.
                        resultsList.Add(dictionarysNodes);
                    }
                    cm.logger.log("INFO", "KeepSessionAliveAndLogin: Get " + resultsList.Count + " nodes from Model");

                }
                else if (result.IsSuccessStatusCode == false)
                {
                    // Any non-success status triggers a fresh login that updates
                    // cm.OSLC_USER_IDENTIFIER. This call still returns null, so the caller must
                    // call again to get data. An exception from the login lands in the catch below
                    // and is only logged.
                    LoginAndGetUserAutheticationOSLC();
                    cm.logger.log("INFO", "KeepSessionAliveAndLogin:The token has been restart");
                }
                
                
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "KeepSessionAliveAndLogin-Exception: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
                
            }
            return resultsList;
        }

        /// <summary>
        /// Ends the session on the server. A failed status is only logged, while an exception is
        /// rethrown as a bare Exception. cm.OSLC_USER_IDENTIFIER is left unchanged afterwards.
        /// </summary>
        public void CloseOSLCSession()
        {
            
            try
            {
                cm.logger.log("DEBUG", "Start LogoutModelWithoutSecurity");
                HttpClient client = new HttpClient();
                HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, cm.EA_API_ENDPOINT + "/oslc/am/logout/?useridentifier=" + cm.OSLC_USER_IDENTIFIER);
                httpRequestMessage.Headers.Add("Authorization", "OSLC " + cm.OSLC_USER_IDENTIFIER);

                var result = client.SendAsync(httpRequestMessage).GetAwaiter().GetResult();
                if (result.IsSuccessStatusCode)
                {
                    cm.logger.log("INFO", "OSLC logout successfully");
                }
                else
                {
                    cm.logger.log("ERROR", "OSLC logout failed wtih status code: " + result.StatusCode);
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "LogoutModelWithoutSecurity-Exception creating the element: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
                throw new Exception();
            }
            
        }

        /// <summary>
        /// Requests diagramimage/di_ followed by the id passed in, authenticated only through the
        /// useridentifier query parameter, and returns the text of the ss:image node. Returns null
        /// on a non-success status, and throws a bare Exception on any error.
        /// </summary>
        public string GetImageFromDiagramOSLC(string diagramGuid)
        {
            try
            {
                cm.logger.log("DEBUG", "Start GetImageFromDiagram");
                HttpClient client = new HttpClient();
                HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, cm.EA_API_ENDPOINT + "/oslc/am/diagramimage/di_" + diagramGuid + "/?useridentifier=" + cm.OSLC_USER_IDENTIFIER);


                var result = client.SendAsync(httpRequestMessage).GetAwaiter().GetResult();

                if (result.IsSuccessStatusCode)
                {
                    var readTask = result.Content.ReadAsStringAsync().GetAwaiter().GetResult();

                    string imageBase64 = this.GetNodeFromXML(readTask, "image", "ss", "http://www.sparxsystems.com.au/oslc_am#").InnerText;
                    cm.logger.log("INFO", "Get diagram image successfully");
                    return imageBase64;
                }
                else
                {
                    cm.logger.log("ERROR", "GetImageFromDiagramOSLC failed. Status code: " + result.StatusCode);
                    return null;
                }

            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "GetImageFromDiagramOSLC-Exception creating the element: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
                throw new Exception();
            }
        }

        /// <summary>
        /// Loads the XML, maps the given prefix to UrlRoot, and runs the XPath "//prefix:node".
        /// That search finds the first match at any depth, for example "//ss:image". It returns
        /// null when there is no match, so callers that read InnerText or Attributes directly fail
        /// on a missing node. Malformed XML is logged and rethrown as a bare Exception.
        /// </summary>
        private XmlNode GetNodeFromXML(string xmlString, string xmlNode, string nameSpace, string UrlRoot)
        {
            cm.logger.log("DEBUG", "Start GetNodeFromXML");
            try
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xmlString);
                var xmlNamespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);
                xmlNamespaceManager.AddNamespace(nameSpace, UrlRoot);
               
                return xmlDoc.SelectSingleNode("//" + nameSpace + ":" + xmlNode, xmlNamespaceManager);
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "GetNodeFromXML-Exception creating the element: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
                throw new Exception();
            }
            
        }

        /// <summary>
        /// Creates a model element by POSTing an RDF/XML resource, then loads it back from the
        /// database by the GUID in the response. Returns null when the endpoint or user identifier
        /// is empty, when the status is not a success, or when the response holds no braced GUID.
        /// Exceptions also give null, because they are logged and not rethrown.
        /// </summary>
        public EAElement InsertElementWithOSLC(EAPackage package, Element element, IDbConnection connection)
        {

            cm.logger.log("DEBUG", "Start InsertElementWithOSLC");

            EAElement resultEAElement = null;
            try
            {
                string parentGuidWithoutParenthesis = package.ea_guid;
                string elementStereotype = element.Stereotype;
                string[] profileAndStereotypes = ea.GetProfileAndStereotype(elementStereotype);
                // The third entry returned by ea.GetProfileAndStereotype is used only as the
                // fallback title when the element has no name.
                string stereotypeProfile = profileAndStereotypes[2];
                string name = string.IsNullOrEmpty(element.Name) ? stereotypeProfile : element.Name;

                if (!string.IsNullOrEmpty(cm.EA_API_ENDPOINT))
                {
                    if (!string.IsNullOrEmpty(cm.OSLC_USER_IDENTIFIER))
                    {
                        HttpClient client = new HttpClient();
                        HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, cm.EA_API_ENDPOINT + "/oslc/am/cf/resource/");
                        httpRequestMessage.Headers.Add("Authorization", "OSLC " + cm.OSLC_USER_IDENTIFIER);
                        // Name and stereotype go through SecurityElement.Escape so characters such
                        // as < and & cannot break the XML. The type is the stereotype followed by
                        // "(UML::Requirement)", and the parent is "pk_" plus the package ea_guid.
                        StringContent content = new StringContent(
                            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
                            "<rdf:RDF xmlns:oslc_am=\"http://open-services.net/ns/am#\"\r\n" +
                            "xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\"\r\n" +
                            "xmlns:dcterms=\"http://purl.org/dc/terms/\"\r\n" +
                            "xmlns:foaf=\"http://xmlns.com/foaf/0.1/\"\r\n" +
                            "xmlns:ss=\"http://www.sparxsystems.com.au/oslc_am#\">\r\n" +
                            "<oslc_am:Resource>\r\n" +
                            "<!--Required Properties-->\r\n"
                                + "<dcterms:title>" + SecurityElement.Escape(name) + "</dcterms:title>\r\n"
                                + "<dcterms:type>" + SecurityElement.Escape(elementStereotype) + "(UML::Requirement)</dcterms:type>\r\n"
                                + "<ss:resourcetype>Element</ss:resourcetype>\t\r\n"
                                + "<ss:parentresourceidentifier>pk_" + parentGuidWithoutParenthesis + "</ss:parentresourceidentifier>\r\n"
                                + "<ss:useridentifier>" + cm.OSLC_USER_IDENTIFIER + "</ss:useridentifier>\r\n"
                                + "</oslc_am:Resource>\r\n"
                                + "</rdf:RDF>"
                                , null, "application/xml");
                        httpRequestMessage.Content = content;

                        HttpResponseMessage results = client.SendAsync(httpRequestMessage).GetAwaiter().GetResult();

                        if (results.IsSuccessStatusCode)
                        {
                            var responseContent = results.Content.ReadAsStringAsync().GetAwaiter().GetResult();

                            // The new resource's identifier is read from the rdf:about attribute
                            // of the first oslc_am:Resource node.
                            string guidEAElement = this.GetNodeFromXML(responseContent, "Resource", "oslc_am", "http://open-services.net/ns/am#").Attributes["rdf:about"].Value;

                            // The non-greedy pattern takes the first brace-wrapped run, and
                            // match.Value keeps the braces: "x{1234}y" yields "{1234}". Without a
                            // match the element stays null, but success is still logged.
                            string stringGuidPattern = @"\{(.+?)\}";
                            Match match = Regex.Match(guidEAElement, stringGuidPattern);

                            if (match.Success)
                            {
                                string modifiedString = match.Value;

                                resultEAElement = ea.GetEAElementByGuid(modifiedString, connection);

                            }
                            cm.logger.log("INFO", "Element created successfully");
                        }
                        else
                        {
                            cm.logger.log("ERROR", "InsertElementWithOSLC-Element not created . Status code: " + results.StatusCode);
                            // The request body is logged with the user identifier replaced by
                            // "***".
                            cm.logger.log("ERROR", "InsertElementWithOSLC-content: " + content.ReadAsStringAsync().Result.Replace(cm.OSLC_USER_IDENTIFIER, "***"));

                        }
                    }
                    else
                    {
                        cm.logger.log("ERROR", "InsertElementWithOSLC-Element not created. 'OSLC_USER_IDENTIFIER' is empty. Please check login process");
                    }
                }
                else
                {
                    cm.logger.log("ERROR", "InsertElementWithOSLC-Element not created. 'EA_API_ENDPOINT' is empty. Please fill value in .config");
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "InsertElementWithOSLC-Exception creating the element: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
            }
            return resultEAElement;
        }

        /// <summary>
        /// Chains three steps: look up the DocID for the diagram in t_document, fetch that image's
        /// base64 text over OSLC, and write it as a PNG whose path is returned. If the image call
        /// returns null, the decode step throws, and that error is rethrown here as a bare
        /// Exception.
        /// </summary>
        public string GetImageFromDiagramImage(string diagramGUID, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start GetImageFromDiagramImage");
            try
            {
                // Single quotes are doubled so the id stays one SQL literal: a'b becomes 'a''b'. A
                // null id becomes ''.
                string queryGetIdDocImage = "SELECT DocID FROM t_document WHERE ElementID = '" + (diagramGUID ?? "").Replace("'", "''") + "'";

                string DocIDDiagramImage = GetDocIDFromDiagramImage(queryGetIdDocImage, connection);

                string imageBase64 = GetImageFromDiagramOSLC(DocIDDiagramImage);

                // The unescaped diagramGUID is used for the file name, not the DocID.
                return DecodeImageBase64InFolder(imageBase64, diagramGUID);
            }
            catch (Exception e) 
            {
                cm.logger.log("ERROR", "GetImageFromDiagramImage: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
                throw new Exception();
            }

        }

        /// <summary>
        /// Decodes the base64 text, loads it as a System.Drawing image and saves it to cm.tmpPath +
        /// diagramGUID + ".png". The parts are joined by plain concatenation, so with tmpPath
        /// "C:\tmp" and id X the file is "C:\tmpX.png"; tmpPath needs its trailing separator. No
        /// format is passed to Save, so ".png" is only part of the name.
        /// </summary>
        private string DecodeImageBase64InFolder(string imageBase64, string diagramGUID)
        {
            cm.logger.log("DEBUG", "Start DecodeImageBase64InFolder");
            try 
            {

                // Convert the image from Base64 to bytes
                byte[] imageBytes = Convert.FromBase64String(imageBase64);


                string pathPNG = null;
                // The stream wraps the decoded bytes and is disposed once the file is written.
                using (MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length))
                {
                    Image image = System.Drawing.Image.FromStream(ms, true);

                    pathPNG = cm.tmpPath + diagramGUID + ".png";

                    image.Save(pathPNG);
                }

                return pathPNG;
            }
            catch (Exception e) 
            {
                cm.logger.log("ERROR", "DecodeImageBase64InFolder: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
                throw new Exception();
            }
        }

        /// <summary>
        /// Runs the query through dbm.ExecuteQuery and keeps the first column of the last row read,
        /// which must be a string. With no rows it returns "", and the image request then asks for
        /// plain "di_".
        /// </summary>
        private string GetDocIDFromDiagramImage(string query, IDbConnection connection)
        {
            
            cm.logger.log("DEBUG", " Start GetDocIDFromDiagramImage");
            string idDocImage = "";
            IDataReader reader = dbm.ExecuteQuery(connection, query);

            try
            {
                if (reader != null)
                {
                    while (reader.Read())
                    {

                        idDocImage = reader.GetString(0);

                    }
                }
                // The reader is closed only on this normal path.
                reader.Close();
                cm.logger.log("DEBUG", "GetDocIDFromDiagramImage: close datareader");

                return idDocImage;
            }
            catch (Exception e) 
            {
                cm.logger.log("ERROR", "GetDocIDFromDiagramImage: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
                throw new Exception();
            }
        }


    }
}
