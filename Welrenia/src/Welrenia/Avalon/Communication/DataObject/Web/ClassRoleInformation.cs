/*
 * Counts how often each draft role occurs. The dictionary has no initializer and starts null.
 */
#region

using System.Collections.Generic;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

public class ClassRoleInformation
{
        public Dictionary<EDraftRole, int> RolesOccurrence { get; set; }
}
