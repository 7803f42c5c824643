// Stand-in for the OSLC API of EA's Pro Cloud Server: a small HttpListener server on 127.0.0.1 that answers
// what PrileVan's OSLCManager sends (login, query, logout, element creation, diagram image) on an EA repository
// in MySQL/MariaDB or PostgreSQL (ORACLE runs on PostgreSQL here). Usage: mono OslcServer.exe PORT USER PASSWORD ENGINE "CONNECTION STRING"
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using MySql.Data.MySqlClient;
using Npgsql;

namespace OslcServer
{
    static class Program
    {
        static readonly XNamespace rdf = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        static readonly XNamespace rdfs = "http://www.w3.org/2000/01/rdf-schema#";
        static readonly XNamespace dcterms = "http://purl.org/dc/terms/";
        static readonly XNamespace ss = "http://www.sparxsystems.com.au/oslc_am#";
        static readonly XNamespace oslc_am = "http://open-services.net/ns/am#";
        static readonly HashSet<string> tokens = new HashSet<string>();
        static string user, password, engine, connectionString;

        static void Main(string[] args)
        {
            user = args[1];
            password = args[2];
            engine = args[3];
            connectionString = args[4];
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("OSLC stand-in listening on port " + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                int status = 200;
                string answer = "";
                try
                {
                    status = Answer(context.Request, out answer);
                }
                catch (Exception e)
                {
                    status = 500;
                    answer = e.Message;
                }
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + status);
                byte[] body = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/rdf+xml";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        static int Answer(HttpListenerRequest request, out string answer)
        {
            string path = request.Url.AbsolutePath;
            string token = request.QueryString["useridentifier"];
            string body = new StreamReader(request.InputStream).ReadToEnd();
            answer = "";
            if (path == "/oslc/am/login/" && request.HttpMethod == "POST")
            {
                if (body != "uid=" + user + ";pwd=" + password + ";")
                {
                    return 401;
                }
                token = Guid.NewGuid().ToString("N");
                tokens.Add(token);
                answer = Rdf(new XElement(ss + "login", new XElement(ss + "useridentifier", token)));
                return 200;
            }
            if (path == "/oslc/am/logout/")
            {
                return tokens.Remove(token ?? "") ? 200 : 401;
            }
            if (path == "/oslc/am/cf/resource/" && request.HttpMethod == "POST")
            {
                XElement resource = XDocument.Parse(body).Root.Element(oslc_am + "Resource");
                token = (string)resource.Element(ss + "useridentifier");
                if (!tokens.Contains(token ?? ""))
                {
                    return 401;
                }
                string guid = CreateElement((string)resource.Element(dcterms + "title"), (string)resource.Element(dcterms + "type"),
                    ((string)resource.Element(ss + "parentresourceidentifier")).Substring("pk_".Length));
                if (guid == null)
                {
                    return 404;
                }
                answer = Rdf(new XElement(oslc_am + "Resource", new XAttribute(rdf + "about", request.Url.GetLeftPart(UriPartial.Authority) + "/oslc/am/resource/el_" + guid + "/")));
                return 201;
            }
            if (!tokens.Contains(token ?? ""))
            {
                return 401;
            }
            if (path == "/oslc/am/qc/")
            {
                answer = Rdf(new XElement(rdfs + "member", Members()));
                return 200;
            }
            if (path.StartsWith("/oslc/am/diagramimage/di_"))
            {
                answer = Rdf(new XElement(ss + "image", BlankPng()));
                return 200;
            }
            return 404;
        }

        static string Rdf(XElement content)
        {
            return new XDocument(new XElement(rdf + "RDF", new XAttribute(XNamespace.Xmlns + "rdf", rdf), new XAttribute(XNamespace.Xmlns + "rdfs", rdfs),
                new XAttribute(XNamespace.Xmlns + "dcterms", dcterms), new XAttribute(XNamespace.Xmlns + "ss", ss), new XAttribute(XNamespace.Xmlns + "oslc_am", oslc_am), content)).ToString();
        }

        // every element of the repository as an oslc_am:Resource with its title, type and identifier
        static List<XElement> Members()
        {
            List<XElement> members = new List<XElement>();
            using (DbConnection connection = Open())
            {
                DbDataReader reader = Command(connection, "SELECT Name, Object_Type, ea_guid FROM t_object").ExecuteReader();
                while (reader.Read())
                {
                    members.Add(new XElement(oslc_am + "Resource", new XElement(dcterms + "title", reader[0] as string),
                        new XElement(dcterms + "type", reader[1] as string), new XElement(dcterms + "identifier", reader[2] as string)));
                }
            }
            return members;
        }

        // type is "[Profile::]Stereotype(UML::BaseType)"; answers the new element's {GUID}, or null for an unknown package
        static string CreateElement(string title, string type, string packageGuid)
        {
            Match match = Regex.Match(type ?? "", @"^(?:.*::)?([^:(]*)\((?:.*::)?([^)]*)\)$");
            using (DbConnection connection = Open())
            {
                object packageId = Command(connection, "SELECT Package_ID FROM t_package WHERE ea_guid = @guid", "@guid", packageGuid).ExecuteScalar();
                if (packageId == null)
                {
                    return null;
                }
                string guid = "{" + Guid.NewGuid().ToString("D").ToUpper() + "}";
                Command(connection, "INSERT INTO t_object (Object_Type, Name, Stereotype, Package_ID, ea_guid, CreatedDate, ModifiedDate) " +
                    "VALUES (@type, @name, @stereotype, @package, @guid, NOW(), NOW())", "@type", match.Success ? match.Groups[2].Value : type, "@name", title,
                    "@stereotype", match.Success && match.Groups[1].Value != "" ? match.Groups[1].Value : null, "@package", packageId, "@guid", guid).ExecuteNonQuery();
                return guid;
            }
        }

        static DbConnection Open()
        {
            DbConnection connection = engine == "MYSQL" ? (DbConnection)new MySqlConnection(connectionString) : new NpgsqlConnection(connectionString);
            connection.Open();
            return connection;
        }

        // a command with its parameters given as name, value, name, value...
        static DbCommand Command(DbConnection connection, string sql, params object[] parameters)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < parameters.Length; i += 2)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = (string)parameters[i];
                parameter.Value = parameters[i + 1] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        static string BlankPng()
        {
            using (Bitmap bitmap = new Bitmap(16, 16))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
