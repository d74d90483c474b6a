/*
 * Builds Bilanz planning postings for one year out of the existing planning postings of type T.
 * Start loads the year's postings and drops reversed pairs. It then deletes earlier AUTO postings
 * and, for each remaining posting, either saves a mirrored posting on the mapped Bilanz Kostenart
 * or adds its negated amount to one sum posting that is saved at the end. Subclasses supply Save
 * and Delete for the concrete DTO. Failures are gathered in Exceptions instead of being thrown, so
 * callers must inspect that list after Start.
 */
using Eco.BusinessObjects.Business;
using Eco.BusinessObjects.Business.Kostenart;
using Eco.BusinessObjects.Common;
using Eco.BusinessObjects.Controlling.Finanzcontrolling.Buchungen;
using Eco.BusinessObjects.Views.Controlling.Finanzcontrolling;
using Planbilanz.Mappings;
using Planbilanz.Presentation;
using Serialize.Linq.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Planbilanz
{
    abstract class BilanzCreator
    {
        /// <summary>
        /// Start reports every failure here rather than throwing, and nothing clears the list, so
        /// reusing an instance accumulates errors across runs.
        /// </summary>
        public List<Exception> Exceptions { get; } = new List<Exception>();

        public abstract Task Start(ProgressbarModel progressbarModel);
    }

    /// <summary>
    /// The new() constraint is needed because the generated postings, including the sum posting,
    /// are created with new T().
    /// </summary>
    abstract class BilanzCreator<T> : BilanzCreator where T : PlanungsbuchungDto, new()
    {
        protected readonly ChannelExecutor channelExecutor;
        private readonly int year;
        private readonly MainSettings mainSettings;
        private readonly IEnumerable<KostenartListDto> kostenartenBilanz;
        private readonly MappingsManager mappingsManager;

        public BilanzCreator(
            ChannelExecutor channelExecutor,
            int year,
            MainSettings mainSettings,
            IEnumerable<KostenartListDto> kostenartenBilanz,
            MappingsManager mappingsManager)
        {
            this.channelExecutor = channelExecutor;
            this.year = year;
            this.mainSettings = mainSettings;
            this.kostenartenBilanz = kostenartenBilanz;
            this.mappingsManager = mappingsManager;
        }

        /// <summary>
        /// TrySave ignores the returned int.
        /// </summary>
        protected abstract Task<int> Save(T buchung);

        protected abstract Task Delete(T buchung);

        public override async Task Start(ProgressbarModel progressbarModel)
        {
            // Declared outside the loop so the per-posting catch can attach the posting being
            // built to the PlanbilanzException.
            T bilanzbuchung = null;

            try
            {
                // Created before loading so its amount can accumulate during the loop;
                // CreateSumBuchung returns null if building it failed.
                var sumBuchung = CreateSumBuchung();

                progressbarModel.Waiting();
                var oldBilanzbuchungen = await GetBuchungen(progressbarModel);

                // With no postings in the year, one error is recorded and nothing is deleted or
                // saved.
                if (!oldBilanzbuchungen.Any())
                {
                    Exceptions.Add(new InvalidOperationException("Keine Buchungen in ausgewählter Basis."));
                    return;
                }

                // Deletion moves the bar from 5 to 65, mapping from 65 to 95.
                progressbarModel.Value = 5;
                progressbarModel.PartEndValue = 65;
                var notDeletedPlanbuchungen = await DeleteOldBilanzBuchungen(oldBilanzbuchungen, progressbarModel);

                progressbarModel.PartEndValue = 95;
                progressbarModel.CalculateIterationProgress(notDeletedPlanbuchungen.Count());
                progressbarModel.SetStep(1);

                foreach (var existingBuchung in notDeletedPlanbuchungen)
                {
                    try
                    {
                        progressbarModel.HandleIteration();
                        // Reset so a failure before a posting is created does not report the
                        // previous iteration's posting.
                        bilanzbuchung = null;

                        // A zero amount is neither mirrored nor summed.
                        if (existingBuchung.Betrag == 0)
                        {
                            // skip empty buchungen
                            continue;
                        }

                        // Takes the first mapping whose GuV Kostenart matches; mappings with no
                        // KostenartGuV are skipped by the ?. operator.
                        var mapping = mappingsManager.Mappings.Where(m => m.KostenartGuV?.Id == existingBuchung.Kostenart.Id).FirstOrDefault();
                        if (mapping != null)
                        {
                            // Single throws when the mapped id matches no Bilanz Kostenart or
                            // several; as with a null NBFinanz, that lands in the catch below and
                            // only this posting is lost.
                            ControllingKostenartListDto bilanzkostenart = new ControllingKostenartListDto()
                            {
                                Id = kostenartenBilanz.Single(k => k.Id == mapping.KostenartBilanz.Id).Id,
                            };

                            bilanzbuchung = CreateBilanzbuchung(existingBuchung, bilanzkostenart, mapping.NBFinanz.Value);
                            await TrySave(bilanzbuchung);
                        }
                        else if (ShouldBeAddedToSum(existingBuchung))
                        {
                            // Amounts are negated, so postings of 100 and -40 leave the sum at
                            // -60.
                            sumBuchung.Betrag += existingBuchung.Betrag * -1;
                        }
                    }
                    catch (Exception ex)
                    {
                        Exceptions.Add(new PlanbilanzException(ex, bilanzbuchung));
                    }
                }

                progressbarModel.Waiting();
                progressbarModel.SetStep(2);
                // Saved once after the loop; a null sum posting makes TrySave return false without
                // an error.
                await TrySave(sumBuchung);
            }
            catch (Exception ex)
            {
                Exceptions.Add(ex);
            }
        }

        private async Task<IEnumerable<T>> GetBuchungen(ProgressbarModel progressbarModel)
        {
            progressbarModel.Waiting();

            // Half-open range: for 2024 the filter is 2024-01-01 <= Periode < 2025-01-01.
            var minDate = new DateTime(year, 1, 1);
            var maxDate = new DateTime(year + 1, 1, 1);

            // The predicate is turned into a serializable expression node so the search can run
            // through the channel executor; the b is T test keeps only postings of the concrete
            // type.
            var node = ((System.Linq.Expressions.Expression<Func<T, bool>>)(b => b is T && b.Periode >= minDate && b.Periode < maxDate)).ToExpressionNode();

            var buchungenResponse = await channelExecutor.SearchBuchungen(node, -1);
            var buchungen = buchungenResponse.List.OfType<T>();

            var storniertIds = buchungen.Where(b => b.StorniertId.HasValue).Select(b => b.StorniertId.Value);

            // Drops both sides of a reversal: if posting 9 has StorniertId 7, neither 9 nor 7 is
            // kept.
            return buchungen.Where(b => !b.StorniertId.HasValue && !storniertIds.Any(sid => sid == b.Id)).ToArray();
        }

        private async Task<IEnumerable<T>> DeleteOldBilanzBuchungen(IEnumerable<T> buchungen, ProgressbarModel progressbarModel)
        {
            progressbarModel.CalculateIterationProgress(buchungen.Count());

            List<T> notDeletedPlanbuchungDtos = new List<T>();
            foreach (var buchung in buchungen)
            {
                progressbarModel.HandleIteration();
                // The match is case-sensitive, unlike IsQuelleOkForSum; an exception from Delete
                // reaches the outer catch in Start and ends the whole run.
                if (buchung.Quelle == "AUTO")
                {
                    await Delete(buchung);
                }
                else
                {
                    notDeletedPlanbuchungDtos.Add(buchung);
                }
            }
            return notDeletedPlanbuchungDtos.ToArray();
        }

        private T CreateBilanzbuchung(T planbuchungDto, ControllingKostenartListDto kostenart, NBFinanz nbFinanz)
        {
            // Mirror of the source posting with the amount negated and the Kostenart replaced;
            // Quelle AUTO makes the next run delete it again.
            var bilanzbuchung = new T()
            {

                Beschreibung = planbuchungDto.Beschreibung,
                Betrag = planbuchungDto.Betrag * -1,
                Kostenart = kostenart,
                Kostenstelle = planbuchungDto.Kostenstelle,
                Kostenträger = planbuchungDto.Kostenträger,
                NBFinanz = nbFinanz,
                Periode = planbuchungDto.Periode,
                Priorität = planbuchungDto.Priorität,
                Projekt = planbuchungDto.Projekt,
                Quelle = "AUTO",
                Text = "[AUTO] " + planbuchungDto.Text,
            };

            return bilanzbuchung;
        }

        private async Task<bool> TrySave(T buchung)
        {
            try
            {
                if (buchung == null)
                    return false;

                // Validation errors are turned into an exception so they are recorded like save
                // failures; TrySave itself never throws.
                buchung.Validate();
                if (buchung.ValidationErrors.Any())
                    throw new InvalidOperationException(string.Join(Environment.NewLine, buchung.ValidationErrors));

                await Save(buchung);
                return true;
            }
            catch (Exception ex)
            {
                Exceptions.Add(new PlanbilanzException(ex, buchung));
            }
            return false;
        }

        #region Bilanzsummenbuchung

        /// <summary>
        /// Null or blank sources count as acceptable; "ab" and "auto" in any casing are excluded.
        /// </summary>
        bool IsQuelleOkForSum(string quelle) => string.IsNullOrWhiteSpace(quelle) || (quelle.ToLower() != "ab" && quelle.ToLower() != "auto");

        private T CreateSumBuchung()
        {
            T sumBuchung = null;
            try
            {
                // Kostenart and Kostenstelle are set only when the corresponding setting id is
                // greater than 0, otherwise they stay null.
                sumBuchung = new T()
                {
                    Betrag = 0,
                    Kostenart = mainSettings.KostenartWithoutMappingId > 0 ? new ControllingKostenartListDto
                    {
                        Id = mainSettings.KostenartWithoutMappingId,
                    } : null,
                    Kostenstelle = mainSettings.KostenstelleSumsId > 0 ? new Eco.BusinessObjects.Business.Kostenstelle.KostenstelleListDto
                    {
                        Id = mainSettings.KostenstelleSumsId,
                    } : null,
                    Periode = new DateTime(year, 1, 1),
                    Priorität = 1,
                    Quelle = "AUTO",
                    Text = "[AUTO] Veränderung des Finanzmittelbestandes",
                };
                return sumBuchung;
            }
            catch (Exception ex)
            {
                Exceptions.Add(new PlanbilanzException(ex, sumBuchung));
            }

            return default;
        }

        /// <summary>
        /// Called only for postings with no matching mapping; the posting is summed only when its
        /// source is acceptable and its Kostenart is known to the mappings manager on either the
        /// Bilanz or the GuV side.
        /// </summary>
        private bool ShouldBeAddedToSum(T planbuchungDto)
        {

            if (!IsQuelleOkForSum(planbuchungDto.Quelle))
            {
                return false;
            }

            if (mappingsManager.KostenartsBilanz.Any(k => k.Id == planbuchungDto.Kostenart.Id))
            {
                return true;
            }

            if (mappingsManager.KostenartsGuV.Any(k => k.Id == planbuchungDto.Kostenart.Id))
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
