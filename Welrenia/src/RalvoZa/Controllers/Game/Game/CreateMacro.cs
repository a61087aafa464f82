/*
 * Request for GET /macro/CreateMacro carrying only a name; the new macro's Guid comes back in
 * CreateMacroResponse.MacroId.
 */
using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.Web;

using System.Runtime.Serialization;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/macro/CreateMacro", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class CreateMacro : IReturn<CreateMacroResponse>
    {
        /// <summary>
        /// Null unless the caller sets it.
        /// </summary>
        [DataMember]
        public string Name { get; set; }
    }
}
