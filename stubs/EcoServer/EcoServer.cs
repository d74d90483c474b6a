// Stand-in for the eCo server (TMG, not to be had here): one in-memory instance of IEcoService serving all calls.
namespace Eco.Server
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.ServiceModel;
	using Eco.BusinessObjects;
	using Eco.BusinessObjects.Business.Kostenart;
	using Eco.BusinessObjects.Business.Kostenstelle;
	using Eco.BusinessObjects.Common;
	using Eco.BusinessObjects.Controlling.Bilanz.Bilanzposition;
	using Eco.BusinessObjects.Controlling.Finanzcontrolling.Buchungen;
	using Eco.BusinessObjects.Staff;
	using Serialize.Linq.Nodes;

	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
	public class EcoServer : IEcoService
	{
		private int lastId;

		public int SystemYear { get; set; }

		public LoginPersonDto CurrentPerson { get; set; } = new LoginPersonDto();

		public List<KostenartDto> Kostenarten { get; } = new List<KostenartDto>();

		public List<KostenstelleListDto> Kostenstellen { get; } = new List<KostenstelleListDto>();

		public List<BilanzpositionDto> Bilanzpositionen { get; } = new List<BilanzpositionDto>();

		public List<PlanungsbuchungDto> Buchungen { get; } = new List<PlanungsbuchungDto>();

		public LoginPersonDto GetCurrentPerson() => CurrentPerson;

		public KostenartEditorDto GetKostenart(int id) => new KostenartEditorDto { Dto = Kostenarten.Single(k => k.Id == id) };

		public ListDto<KostenstellePreviewDto> GetKostenstellePreviewList(bool showDeletedItems) => new ListDto<KostenstellePreviewDto>
		{
			List = Kostenstellen.Select(k => new KostenstellePreviewDto { Id = k.Id, Nummer = k.Nummer, Bezeichnung = k.Bezeichnung }).ToList(),
		};

		public ListDto<BilanzpositionPreviewDto> GetBilanzpositionPreviewList(bool showDeletedItems) => new ListDto<BilanzpositionPreviewDto>
		{
			List = Bilanzpositionen.Select(b => new BilanzpositionPreviewDto { Id = b.Id, Bezeichnung = b.Bezeichnung, Gruppe = b.Gruppe }).ToList(),
		};

		public BilanzpositionEditorDto GetBilanzposition(int id) => new BilanzpositionEditorDto { Dto = Bilanzpositionen.Single(b => b.Id == id) };

		public ListDto<BuchungDto> SearchBuchungen(ExpressionNode expressionNode, int count, bool showDeletedItems, bool loadDetails)
		{
			var lambda = (LambdaExpression)expressionNode.ToExpression();
			var parameterType = lambda.Parameters.Single().Type;
			var predicate = lambda.Compile();
			var found = Buchungen.Where(b => parameterType.IsInstanceOfType(b) && (bool)predicate.DynamicInvoke(b));
			return new ListDto<BuchungDto> { List = (count < 0 ? found : found.Take(count)).Cast<BuchungDto>().ToList() };
		}

		public void DeletePlanbuchung(int buchungId, string description) => Delete<PlanbuchungDto>(buchungId);

		public void DeleteForecastbuchung(int buchungId, string description) => Delete<ForecastbuchungDto>(buchungId);

		public int SavePlanbuchung(PlanbuchungDto planbuchungDto) => Save(planbuchungDto);

		public int SaveForecast(ForecastbuchungDto forecastbuchungDto) => Save(forecastbuchungDto);

		public SystemSettingsDto GetSettings() => new SystemSettingsDto { SystemYear = SystemYear };

		public ListDto<KostenartPreviewBaseDto> GetKostenartPreviewList(bool showDeletedItems) => new ListDto<KostenartPreviewBaseDto>
		{
			List = Kostenarten.Select(k => (KostenartPreviewBaseDto)new KostenartPreviewDto
			{
				Id = k.Id,
				Nummer = k.Nummer,
				Bezeichnung = k.Bezeichnung,
				Bilanzposition = Bilanzpositionen.Single(b => b.Id == k.BilanzpositionId),
			}).ToList(),
		};

		public BaseObjectsDto GetBaseObjects() => new BaseObjectsDto
		{
			Kostenarten = Kostenarten.Select(k => new KostenartListDto { Id = k.Id, Nummer = k.Nummer, Bezeichnung = k.Bezeichnung }).ToList(),
			Kostenstellen = Kostenstellen.ToList(),
		};

		private int Save(PlanungsbuchungDto buchung)
		{
			if (buchung.Id == 0)
				buchung.Id = ++lastId;
			else
				Buchungen.RemoveAll(b => b.Id == buchung.Id);
			lastId = Math.Max(lastId, buchung.Id);
			Buchungen.Add(buchung);
			return buchung.Id;
		}

		private void Delete<T>(int buchungId) where T : PlanungsbuchungDto
		{
			if (Buchungen.RemoveAll(b => b is T && b.Id == buchungId) == 0)
				throw new FaultException($"{typeof(T).Name} {buchungId} does not exist.");
		}
	}
}
