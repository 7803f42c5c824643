using PrileVan.core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using PrileVan.model;
using PrileVan.model.dto;
using System.Reflection;

namespace PrileVan.modules
{
    internal class EntraIDAutomation
    {
        private readonly ConfigManager _cm;
        private readonly RabbitManager _rbMQ;
        private readonly DatabaseManager _dbm;
        private readonly EAManager _ea;

        public EntraIDAutomation(ref ConfigManager cm, DatabaseManager dbm, RabbitManager rbMQ, EAManager ea)
        {
            _cm = cm;
            _dbm = dbm;
            _rbMQ = rbMQ;
            _ea = ea;
        }

        public void Reader()
        {
            _rbMQ.consumerDirectory.Received += (model, msj) =>
            {
                _cm.logger.log("INFO", "EntraID module - open connection");
                IDbConnection connection = null;
                try
                {
                    connection = _dbm.GetDatabaseConnection(_cm.DB_CONNECTION_STRING);
                    byte[] body = msj.Body.ToArray();
                    _cm.logger.log("DEBUG", "Rabbitmq EntraID-element received");
                    String receivedMessage = Encoding.UTF8.GetString(body);
                    EntraIDElement entraIdElement = JsonConvert.DeserializeObject<EntraIDElement>(receivedMessage);
                    Dictionary<string, SecUserDTO> eaUsers = _ea.GetEAUsers(connection);
                    Dictionary<string, SecGroupDTO> eaGroups = _ea.GetEAGroups(connection);
                    CreateEAUsersFromEntraID(entraIdElement.EntraIdUsers, eaUsers, connection);
                    DeleteOrphanUsers(eaUsers, entraIdElement, connection);
                    UpdateInfoEaUser(entraIdElement.EntraIdUsers, eaUsers, connection);
                    GroupsAndUsersRelations(entraIdElement, eaUsers, eaGroups, entraIdElement.EntraIdUsers, connection);
                    _ea.RemoveAllUserPermissions(connection);
                    ExistEAGroups(entraIdElement.EntraIdUsers, eaGroups);
                }
                catch (Exception e)
                {
                    _cm.logger.log("ERROR", "EntraID Module: Exception receiving message from EntraID queue: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
                }
                finally
                {
                    if (connection != null)
                    {
                        _dbm.CloseConnection(connection);
                        _cm.logger.log("INFO", "EntraID Module - close connection");
                    }
                }
            };
            _rbMQ.readChannelDirectory.BasicConsume(queue: _cm.MQ_DIRECTORY_QUEUE_NAME, autoAck: true, consumer: _rbMQ.consumerDirectory);
        }

        private void GroupsAndUsersRelations(EntraIDElement entraIdElement, Dictionary<string, SecUserDTO> eaUsers, Dictionary<string, SecGroupDTO> eaGroups, List<EntraIdUser> entraIdUsers, IDbConnection connection)
        {
            _cm.logger.log("DEBUG", " Start GroupsAndUsersRelations");
            try
            {
                Dictionary<string, SecGroupDTO> groupsToProtect = //elements to be excluded
                    this.GetMatchingExceptions(eaGroups, entraIdElement.GroupExceptions);

                foreach (var eaGroupEntry in eaGroups)
                {
                    
                    var eaGroupName = eaGroupEntry.Value.GroupName; //nombre del grupo EA
                    var eaGroupId = eaGroupEntry.Value.GroupID; //id del grupo EA

                    
                    var groupMembersLogin = entraIdUsers
                       .Where(u => u.Groups != null && u.Groups.Any(g => g.Equals(eaGroupName, StringComparison.OrdinalIgnoreCase))) //buscar en el EntraID los usuarios que pertenecen a cierto grupo  
                       .Select(u => u.Login); //almacenar la lista de login

                    foreach (var itemLogin in groupMembersLogin) //por cada usuario que pertenece al grupo en el EntraID
                    {
                        String userIdEAItem = eaUsers.ContainsKey(itemLogin) ? eaUsers[itemLogin].UserID : null;// se obtiene el userID a partir del login

                        if (!_ea.RelationBtwUserAndGroupExist(eaGroupName, eaGroupId, userIdEAItem, connection) )//si existe la relacion o no
                        {
                            _ea.CreateRelationBtwUserAndGroup(eaGroups[eaGroupName], eaUsers[itemLogin], connection);//crear la relacion
                        }
                    }

                    if (!groupsToProtect.ContainsKey(eaGroupName) && entraIdUsers.Count > 0)
                    {
                        DeleteUsersFromGroup(entraIdElement, eaUsers, groupMembersLogin, eaGroups[eaGroupName], connection);
                    }

                }                

            }
            catch (Exception e)
            {
                _cm.logger.log("ERROR", "GroupsAndUsersRelations: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
            }
        }

        private void CreateEAUsersFromEntraID(List<EntraIdUser> filteredEntraIdUsers, Dictionary<string, SecUserDTO> eaUsers, IDbConnection connection)
        {
            _cm.logger.log("DEBUG", " Start CreateEAUsersFromEntraID");

            String userId = String.Empty;
            try
            {

                foreach (EntraIdUser user in filteredEntraIdUsers)
                {
                    String userLogin = user.Login;
                    if (!eaUsers.ContainsKey(userLogin))
                    {
                        _cm.logger.log("INFO", $"Creating user '{userLogin}' in EA.");

                        Dictionary<string, object> parametros = filteredEntraIdUsers
                            .Where(u => String.Equals(u.Login, userLogin, StringComparison.OrdinalIgnoreCase))
                            .Select(u => u.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).ToDictionary(p => p.Name, p => p.GetValue(u))) // Extrae propiedades y las convierte en un diccionario
                            .FirstOrDefault();

                        try
                        {
                            userId = _ea.CreateUser(connection, parametros);
                        }
                        catch (Exception e)
                        {
                            _cm.logger.log("ERROR", "CreateEAUsersFromEntraID-Exceptions: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
                            continue;
                        }

                        eaUsers.Add(userLogin, new SecUserDTO
                        {
                            UserID = userId,
                            UserLogin = userLogin,
                            FirstName = user.FirstName,
                            Surname = user.SurName,
                            Department = user.Department
                        });
                    }
                }
            }
            catch (Exception e)
            {
                _cm.logger.log("ERROR", "CreateEAUsersFromEntraID-Exceptions: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
            }

        }
        private void UpdateInfoEaUser(List<EntraIdUser> entraIdUserFiltered, Dictionary<string, SecUserDTO> filteredEadUsers, IDbConnection connection)
        {
            _cm.logger.log("DEBUG", " Start UpdateInfoEaUser");
            try
            {
                foreach (EntraIdUser entraIdUser in entraIdUserFiltered)
                {
                    if (entraIdUser != null) 
                    {
                        string login = entraIdUser.Login;

                        if (login != null && filteredEadUsers.TryGetValue(login, out SecUserDTO eadUser))
                        {
                            if (!string.Equals(eadUser.FirstName?.Trim(), entraIdUser.FirstName?.Trim(), StringComparison.OrdinalIgnoreCase) ||
                                !string.Equals(eadUser.Surname?.Trim(), entraIdUser.SurName?.Trim(), StringComparison.OrdinalIgnoreCase) ||
                                !string.Equals(eadUser.Department?.Trim(), entraIdUser.Department?.Trim(), StringComparison.OrdinalIgnoreCase))
                            {
                                _cm.logger.log("INFO", $"Updating data for {login}: '{eadUser.FirstName} {eadUser.Surname} with Department {eadUser.Department}' -> '{entraIdUser.FirstName} {entraIdUser.SurName} with Department {entraIdUser.Department}'");

                                eadUser.FirstName = entraIdUser.FirstName;
                                eadUser.Surname = entraIdUser.SurName;
                                eadUser.Department = entraIdUser.Department;
                                _ea.UpdateUser(eadUser, connection);
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                _cm.logger.log("ERROR", "UpdateInfoEaUser: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
            }
        }

        private void DeleteUsersFromGroup(EntraIDElement entraIdElement, Dictionary<string, SecUserDTO> eaUsers, IEnumerable<string> entraIdUserLoginsInEaGroup, SecGroupDTO eaGroup, IDbConnection connection)
        {
            _cm.logger.log("DEBUG", " Start DeleteUsersFromGroup");
            try
            {
                var eaGroupName = eaGroup.GroupName;
                var eaGroupId = eaGroup.GroupID;
          

                //usuarios que están en el grupo de EA
                HashSet<string> eaUsersInEaGroup = _ea.GetUsersInGroup(eaGroup, connection);//id de los usuarios en el grupo

                var validLoginsSet = new HashSet<string>(entraIdUserLoginsInEaGroup, StringComparer.OrdinalIgnoreCase);

                //filtrar los usuarios del grupo EA que no pertenecen al grupo en EntraID
                Dictionary<string, SecUserDTO> usersToDelete = eaUsers
                    .Where(entry => eaUsersInEaGroup.Contains(entry.Value.UserID) &&
                                    !validLoginsSet.Contains(entry.Key)
                                    )
                    .ToDictionary(x => x.Key, x => x.Value);

                //Extraer la lista de excepciones de usuario desde EntraIdElement
                var globalUserExceptions = new HashSet<string>(entraIdElement.UserExceptions, StringComparer.OrdinalIgnoreCase);

                //Extraer las excepciones específicas de usuario/Grupos desde EntraIdElement
                var specificUserGroupExceptions = entraIdElement.UserGroupsExceptions
                    .ToLookup(
                        uge => uge.Login,
                        uge => uge.Group,
                        StringComparer.OrdinalIgnoreCase
                    );

                //Recorrer los usuarios candidatos para eliminación
                foreach (var userEntry in usersToDelete)
                {
                    var userLogin = userEntry.Key;
                    var userId = userEntry.Value.UserID;

                    //Excepciones globales
                    if (globalUserExceptions.Contains(userLogin))
                    {
                        _cm.logger.log("DEBUG", $"Protecting: '{userLogin}' is a global user exception.");
                        continue;
                    }

                    //Excepciones por usuario/grupo
                    if (specificUserGroupExceptions[userLogin].Any(g => g.Equals(eaGroupName, StringComparison.OrdinalIgnoreCase)))
                    {
                        _cm.logger.log("DEBUG", $"Protecting: '{userLogin}' has a specific exception for the group '{eaGroupName}'.");
                        continue;
                    }
                    _ea.DeleteRelationBtwUserAndGroup(eaGroup, eaUsers[userLogin], connection);
                }
            }
            catch (Exception e)
            {
                _cm.logger.log("ERROR", "DeleteUsersFromGroup: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
            }

        }

        private Dictionary<String, SecGroupDTO> GetMatchingExceptions(Dictionary<string, SecGroupDTO> allGroups, GroupExceptions groupExceptions)
        {
            _cm.logger.log("DEBUG", "Start GetMatchingExceptions - Identifying groups to be excluded");

            var matchedGroupsForExclusion = new Dictionary<String, SecGroupDTO>(StringComparer.OrdinalIgnoreCase); //diccionario de GroupId, GroupDTO

            if (groupExceptions == null)
            {
                return matchedGroupsForExclusion;
            }

            try
            {
                foreach (var groupEntry in allGroups)
                {
                    var groupName = groupEntry.Value.GroupName;

                    bool isExactMatch = groupExceptions.Exact.Any(ex => groupName.Equals(ex, StringComparison.OrdinalIgnoreCase));

                    bool startsWithMatch = groupExceptions.Prefix.Any(pref => groupName.StartsWith(pref, StringComparison.OrdinalIgnoreCase));

                    bool endsWithMatch = groupExceptions.Suffix.Any(suff => groupName.EndsWith(suff, StringComparison.OrdinalIgnoreCase));

                    if (isExactMatch || startsWithMatch || endsWithMatch)
                    {
                        matchedGroupsForExclusion.Add(groupEntry.Key, groupEntry.Value);
                        _cm.logger.log("DEBUG", $"Match found: '{groupName}' will be handled as exception.");
                    }
                }

                _cm.logger.log("INFO", $"Groups matching exceptions: {matchedGroupsForExclusion.Count}");
            }
            catch (Exception e)
            {
                _cm.logger.log("ERROR", "GetMatchingExceptions: " + e.Message);
            }
            return matchedGroupsForExclusion;
        }

        private void DeleteOrphanUsers(Dictionary<string, SecUserDTO> eaUsers, EntraIDElement entraIdElement, IDbConnection connection)
        {
            _cm.logger.log("DEBUG", " Start DeleteOrphanUsers");
            try
            {
                List<String> entraIdUserList = LoginUsersListFormEntraId(entraIdElement.EntraIdUsers); // Login list

                var entraIdSet = new HashSet<string>(entraIdUserList, StringComparer.OrdinalIgnoreCase);

                var globalUserExceptions = new HashSet<string>(entraIdElement.UserExceptions, StringComparer.OrdinalIgnoreCase);

                var orphanUsers = eaUsers
                    .Where(kvp=>!entraIdSet.Contains(kvp.Value.UserLogin) && !globalUserExceptions.Contains(kvp.Value.UserLogin))
                    .ToDictionary(kvp=>kvp.Key, kvp => kvp.Value, StringComparer.OrdinalIgnoreCase);

                if (orphanUsers.Count > 0 && entraIdSet.Count > 0)
                {
                    _ea.DeleteEAUsersByUserLogin(orphanUsers, eaUsers, connection);
                }
                else
                {
                    _cm.logger.log("INFO", "No users were found to delete");
                }
            }
            catch (Exception e)
            {
                _cm.logger.log("ERROR", "DeleteOrphanUsers: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
            }

        }

        private List<String> LoginUsersListFormEntraId(List<EntraIdUser> EntraIdUserList)
        {
            _cm.logger.log("DEBUG", " Start LoginUsersListFormEntraId");
            List<String> EntraIdUsersLoginList = new List<string>();

            if (EntraIdUserList == null || !EntraIdUserList.Any())
            {
                _cm.logger.log("ERROR", "The Entra ID object is null or does not contain users in the 'Users' list.");
                return EntraIdUsersLoginList;
            }

            try
            {
                // Filtrar directamente los logins no vacíos y no nulos, y extraer la propiedad 'Login'
                EntraIdUsersLoginList = EntraIdUserList
                    .Where(u => !string.IsNullOrEmpty(u.Login)) // Asegurar que el login es válido
                    .Select(u => u.Login) // Extraer solo el login
                    .ToList();

                _cm.logger.log("INFO",  $"{EntraIdUsersLoginList.Count} active users were identified in Entra ID for comparison");

            }
            catch (Exception e)
            {
                _cm.logger.log("ERROR", "LoginUsersListFormEntraId: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
            }
            return EntraIdUsersLoginList;
        }

        private List<string> ExistEAGroups(List<EntraIdUser> entraIdUserList, Dictionary<string, SecGroupDTO> eaGroups)
        {
            _cm.logger.log("DEBUG", " Start ExistEAGroups");
            List<string> groupNameList = new List<string>();

            try
            {
                HashSet<string> entraIdGroups = new HashSet<string>(entraIdUserList.SelectMany(user => user.Groups));
                entraIdGroups.ExceptWith(eaGroups.Keys);

                if (entraIdGroups.Count > 0)
                {
                    // Join the collection into a single comma-separated string
                    string notExistingGroupsString = $"Groups: '{string.Join(", ", entraIdGroups)}' do not exist in Enterprise Architect. You must create the groups to begin synchronizing them.";
                    _cm.logger.log("INFO", notExistingGroupsString);
                }
            }
            catch (Exception e)
            {
                _cm.logger.log("ERROR", "ExistEAGroups-excpetion: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
            }

            return groupNameList;

        }

    }
}
