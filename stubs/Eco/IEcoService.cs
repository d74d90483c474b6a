// Stand-in for eCo's client library (TMG, not served): the WCF contract of the eCo server, one operation for each call of ChannelExecutor.
namespace Eco.BusinessObjects
{
	using System.ServiceModel;
	using Eco.BusinessObjects.Business.Kostenart;
	using Eco.BusinessObjects.Business.Kostenstelle;
	using Eco.BusinessObjects.Common;
	using Eco.BusinessObjects.Controlling.Bilanz.Bilanzposition;
	using Eco.BusinessObjects.Controlling.Finanzcontrolling.Buchungen;
	using Eco.BusinessObjects.Staff;
	using Serialize.Linq.Nodes;

	[ServiceContract]
	public interface IEcoService
	{
		[OperationContract]
		LoginPersonDto GetCurrentPerson();

		[OperationContract]
		KostenartEditorDto GetKostenart(int id);

		[OperationContract]
		ListDto<KostenstellePreviewDto> GetKostenstellePreviewList(bool showDeletedItems);

		[OperationContract]
		ListDto<BilanzpositionPreviewDto> GetBilanzpositionPreviewList(bool showDeletedItems);

		[OperationContract]
		BilanzpositionEditorDto GetBilanzposition(int id);

		[OperationContract]
		ListDto<BuchungDto> SearchBuchungen(ExpressionNode expressionNode, int count, bool showDeletedItems, bool loadDetails);

		[OperationContract]
		void DeletePlanbuchung(int buchungId, string description);

		[OperationContract]
		void DeleteForecastbuchung(int buchungId, string description);

		[OperationContract]
		int SavePlanbuchung(PlanbuchungDto planbuchungDto);

		[OperationContract]
		int SaveForecast(ForecastbuchungDto forecastbuchungDto);

		[OperationContract]
		SystemSettingsDto GetSettings();

		[OperationContract]
		ListDto<KostenartPreviewBaseDto> GetKostenartPreviewList(bool showDeletedItems);

		[OperationContract]
		BaseObjectsDto GetBaseObjects();
	}
}
