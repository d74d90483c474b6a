// Stand-in for eCo's client library (TMG, not served): common DTOs.
namespace Eco.BusinessObjects.Common
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;
	using Eco.BusinessObjects.Business.Kostenart;
	using Eco.BusinessObjects.Business.Kostenstelle;

	[DataContract]
	public class ListDto<T>
	{
		[DataMember]
		public List<T> List { get; set; } = new List<T>();

		public IEnumerable<object> Objects => List.Cast<object>();
	}

	[DataContract]
	public class BaseObjectsDto
	{
		[DataMember]
		public List<KostenartListDto> Kostenarten { get; set; }

		[DataMember]
		public List<KostenstelleListDto> Kostenstellen { get; set; }
	}

	[DataContract]
	public class SystemSettingsDto
	{
		[DataMember]
		public int SystemYear { get; set; }
	}
}
