// Stand-in for eCo's client library (TMG, not served): Bilanzpositionen, bases and plan bookings.
namespace Eco.BusinessObjects.Controlling.Bilanz.Bilanzposition
{
	using System.Runtime.Serialization;

	[DataContract]
	[KnownType(typeof(BilanzpositionPreviewDto))]
	[KnownType(typeof(BilanzpositionDto))]
	public class BilanzpositionListBaseDto
	{
		public enum Bilanzgruppe
		{
			Aktiv,
			Passiv,
			GuV,
		}

		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public string Bezeichnung { get; set; }

		[DataMember]
		public Bilanzgruppe Gruppe { get; set; }
	}

	[DataContract]
	public class BilanzpositionPreviewDto : BilanzpositionListBaseDto
	{
	}

	[DataContract]
	public class BilanzpositionDto : BilanzpositionListBaseDto
	{
	}

	[DataContract]
	public class BilanzpositionEditorDto
	{
		[DataMember]
		public BilanzpositionListBaseDto Dto { get; set; }
	}
}

namespace Eco.BusinessObjects.Controlling.Finanzcontrolling
{
	public class BasisDto
	{
		public enum BasisType
		{
			Plan,
			Forecast,
		}

		public BasisDto(BasisType type, int year)
		{
			Type = type;
			Year = year;
		}

		public BasisType Type { get; }

		public int Year { get; }
	}
}

namespace Eco.BusinessObjects.Views.Controlling.Finanzcontrolling
{
	using System.Runtime.Serialization;

	[DataContract]
	public class ControllingKostenartListDto
	{
		[DataMember]
		public int Id { get; set; }
	}
}

namespace Eco.BusinessObjects.Controlling.Finanzcontrolling.Buchungen
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Eco.BusinessObjects.Business;
	using Eco.BusinessObjects.Business.Kostenstelle;
	using Eco.BusinessObjects.Views.Controlling.Finanzcontrolling;

	[DataContract]
	[KnownType(typeof(PlanbuchungDto))]
	[KnownType(typeof(ForecastbuchungDto))]
	public class BuchungDto
	{
		[DataMember]
		public int Id { get; set; }
	}

	[DataContract]
	public class PlanungsbuchungDto : BuchungDto
	{
		[DataMember]
		public decimal Betrag { get; set; }

		[DataMember]
		public string Beschreibung { get; set; }

		[DataMember]
		public string Text { get; set; }

		[DataMember]
		public ControllingKostenartListDto Kostenart { get; set; }

		[DataMember]
		public KostenstelleListDto Kostenstelle { get; set; }

		[DataMember]
		public int? Kostenträger { get; set; }

		[DataMember]
		public int? Projekt { get; set; }

		[DataMember]
		public NBFinanz? NBFinanz { get; set; }

		[DataMember]
		public DateTime Periode { get; set; }

		[DataMember]
		public int Priorität { get; set; }

		[DataMember]
		public string Quelle { get; set; }

		[DataMember]
		public int? StorniertId { get; set; }

		public List<string> ValidationErrors { get; private set; } = new List<string>();

		public void Validate()
		{
			ValidationErrors = new List<string>();
			if (Kostenart == null)
				ValidationErrors.Add("Keine Kostenart angegeben.");
			if (Kostenstelle == null)
				ValidationErrors.Add("Keine Kostenstelle angegeben.");
		}
	}

	[DataContract]
	public class PlanbuchungDto : PlanungsbuchungDto
	{
	}

	[DataContract]
	public class ForecastbuchungDto : PlanungsbuchungDto
	{
	}
}
