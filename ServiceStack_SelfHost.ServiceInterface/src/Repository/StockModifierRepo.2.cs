/*
 * Looks up modifier records by group, name or barcode through OrmLite queries on the shared
 * connection. Keyed lookups return a single row or null, and a whole group comes back as an array.
 */
using System;
using System.Linq;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceModel.Types;
using System.Data;
using ServiceStack.OrmLite;

namespace ServiceStack_SelfHost.ServiceInterface.Repository {
    public class StockModifierRepo : AbstractRepoWithTransaction {

        public StockModifierRepo(IDbConnection db)
            : base(db) {
        }

        public AcModifier GetAcModifierByGroupByName(string modifierGroup, string modifierName) {
            var acModifierSql = _DbContext.From<AcModifier>()
                               .Where(m => m.ModifierGroup == modifierGroup && m.Modifier == modifierName);
            // Single returns the first matching row, or null when no row matches both the group
            // and the name.
            return _DbContext.Single(acModifierSql);
        }
        public AcModifier GetAcModifierByBarcode(string barcode) {
            // A null, empty or whitespace barcode returns null without querying the database.
            if (string.IsNullOrWhiteSpace(barcode))
                return null;
            var acModifierSql = _DbContext.From<AcModifier>()
                               .Where(m => m.Barcode == barcode);
            return _DbContext.Single(acModifierSql);
        }

        public AcStkAllFirstModGrp GetFirstModifierGroup(string barcode) {
            // All matches are loaded and the first is taken, or null when none exist.
            var ingredientItem = _DbContext.Select<AcStkAllFirstModGrp>(firstModGroup => firstModGroup.Barcode == barcode)
                                                               .FirstOrDefault();
            return ingredientItem;
        }

        public AcModifier[] GetAcModifierByModifierGroup(string ModifierGroup) {
            // Returns an empty array rather than null when the group has no modifiers.
            return _DbContext.Select<AcModifier>(modifier => modifier.ModifierGroup == ModifierGroup).ToArray();
        }

        public AcModifierItem GetAcModifierItemByModifierGroup(string barcode, string ModifierGroup) {
            // Both the barcode and the group must match, and the first such row or null is
            // returned.
            return _DbContext.Select<AcModifierItem>(modifier => modifier.ModifierGroup == ModifierGroup && modifier.Barcode == barcode).FirstOrDefault();
        }

    } // End class
} // End namespace
