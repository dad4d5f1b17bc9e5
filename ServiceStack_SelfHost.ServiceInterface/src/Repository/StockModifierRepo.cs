/*
 * Reads modifier master data through `_DbContext`. It can find a modifier by group and name or by
 * barcode, list all modifiers in a group, fetch the first modifier group for a barcode, and fetch
 * the modifier item for a barcode within a group. Single-record lookups return null when no row
 * matches.
 */
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack.OrmLite;
using System;
using System.Data;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class StockModifierRepo : AbstractRepoWithTransaction
    {
        public StockModifierRepo(IDbConnection db) : base(db) { }

        public AcModifier GetAcModifierByGroupByName(string modifierGroup,string modifierName)
        {
            var query = _DbContext.From<AcModifier>().Where(m => m.ModifierGroup == modifierGroup && m.Modifier == modifierName);

            // Single returns null when no row matches both the group and the name.
            var AcModifier = _DbContext.Single(query);

            return AcModifier;
        }

        public AcModifier GetAcModifierByBarcode(string barcode)
        {
            // A null, empty or whitespace-only barcode returns null without querying.
            if (string.IsNullOrWhiteSpace(barcode))
            {
                return null;
            }

            var query = _DbContext.From<AcModifier>().Where(m => m.Barcode == barcode);

            var AcModifier = _DbContext.Single(query);

            return AcModifier;
        }

        public AcStkAllFirstModGrp GetFirstModifierGroup(string barcode)
        {
            var AcStkAllFirstModGrp = (_DbContext.Select<AcStkAllFirstModGrp>(firstModGroup => firstModGroup.Barcode == barcode))
                                            .FirstOrDefault();

            return AcStkAllFirstModGrp;
        }

        public AcModifier[] GetAcModifierByModifierGroup(string ModifierGroup)
        {
            // Returns an empty array, not null, when the group has no modifiers.
            var AcModifier = (_DbContext.Select<AcModifier>(modifier => modifier.ModifierGroup == ModifierGroup))
                                .ToArray();

            return AcModifier;
        }

        public AcModifierItem GetAcModifierItemByModifierGroup(string barcode, string ModifierGroup)
        {
            var AcModifierItem = (_DbContext.Select<AcModifierItem>(modifier => modifier.ModifierGroup == ModifierGroup && modifier.Barcode == barcode))
                                .FirstOrDefault();

            return AcModifierItem;
        }

        public AcModifier GetAcModifierByName(string name, string modifierGroupKey)
        {
            // Uses the same filter as GetAcModifierByGroupByName, but Select loads every matching
            // row before FirstOrDefault takes the first.
            var record = (_DbContext.Select<AcModifier>(modifier => modifier.ModifierGroup == modifierGroupKey && modifier.Modifier == name))
                                            .FirstOrDefault();

            return record;
        }
    }
}
