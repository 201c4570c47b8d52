/*
 * Records which source cardholders were already imported, keyed by source ID, so that progress
 * survives a reload of the wizard. CopyFromList collects imported entries from the cardholder
 * list, and CopyToList writes the stored OnGuard ID and warning flag back onto matching
 * cardholders.
 */
using OnGuardUtilities.FieldMapping;
using System;
using System.Collections.Generic;

namespace OnGuardMigrationWizard.Model
{
   public class ImportedPersonsConfiguration
   {
      /// <summary>
      /// Key is the source cardholder ID;
      /// Value is a tuple for OnGuard ID and if the cardholder was imported with warnings about violations
      /// </summary>
      public Dictionary<int, Tuple<int, bool>> Persons { get; set; }

      public ImportedPersonsConfiguration() {
         Persons = new Dictionary<int, Tuple<int, bool>>();
      }

      public void Add(OnGuardMappedCardholder cardholder) {
         // A cardholder without an ID is stored under key 0; Dictionary.Add throws if that key is
         // already present.
         Persons.Add(cardholder.Cardholder.ID.GetValueOrDefault(), new Tuple<int, bool>(cardholder.ImportedID, cardholder.ImportedWithErrors));
      }

      public void Remove(int id) {
         Persons.Remove(id);
      }

      public void CopyToList(List<OnGuardMappedCardholder> list) {
         foreach (OnGuardMappedCardholder cardholder in list) {
            Tuple<int, bool> importTuple;
            // Cardholders with no stored entry keep their current values.
            if (Persons.TryGetValue(cardholder.ID, out importTuple)) {
               cardholder.ImportedID = importTuple.Item1;
               cardholder.ImportedWithErrors = importTuple.Item2;
            }
         }
      }

      public void CopyFromList(List<OnGuardMappedCardholder> list) {
         foreach (OnGuardMappedCardholder cardholder in list) {
            // Only ImportedID above zero counts as imported; Persons is not cleared first, so an
            // ID already stored makes Add throw.
            if (cardholder.ImportedID > 0) {
               Persons.Add(cardholder.ID, new Tuple<int, bool>(cardholder.ImportedID, cardholder.ImportedWithErrors));
            }
         }
      }
   }
}
