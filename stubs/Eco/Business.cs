// Stand-in for eCo's client library (TMG, not served): Kostenarten, Kostenstellen and the cash-flow areas.
namespace Eco.BusinessObjects.Business
{
	public enum NBFinanz
	{
		Laufend,
		Investition,
		Finanzierung,
	}
}

namespace Eco.BusinessObjects.Business.Kostenart
{
	using System.Runtime.Serialization;
	using Eco.BusinessObjects.Controlling.Bilanz.Bilanzposition;

	[DataContract]
	public class KostenartListDto
	{
		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public string Nummer { get; set; }

		[DataMember]
		public string Bezeichnung { get; set; }
	}

	[DataContract]
	public class KostenartDto : KostenartListDto
	{
		[DataMember]
		public int BilanzpositionId { get; set; }
	}

	[DataContract]
	public class KostenartEditorDto
	{
		[DataMember]
		public KostenartDto Dto { get; set; }
	}

	[DataContract]
	[KnownType(typeof(KostenartPreviewDto))]
	public class KostenartPreviewBaseDto : KostenartListDto
	{
	}

	[DataContract]
	public class KostenartPreviewDto : KostenartPreviewBaseDto
	{
		[DataMember]
		public BilanzpositionListBaseDto Bilanzposition { get; set; }
	}
}

namespace Eco.BusinessObjects.Business.Kostenstelle
{
	using System.Runtime.Serialization;

	[DataContract]
	public class KostenstelleListDto
	{
		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public string Nummer { get; set; }

		[DataMember]
		public string Bezeichnung { get; set; }
	}

	[DataContract]
	public class KostenstellePreviewDto : KostenstelleListDto
	{
	}
}
