-- Rows the program needs to start: one API module per permission prefix and one object-security right for every
-- [RequiredPermission("Module.RIGHT")] in the code (the AcPOSApiObjectSecurityID is the permission name).
-- pfPosApiUserSecurityAddNewOnly copies these rights to each API user.
INSERT INTO AcPOSApiModuleD (AcPOSApiModuleDID, AcPOSApiModuleDDesc, ParentID, AcPOSApiObjectID) VALUES
  (1, 'System Info', 0, 'SystemInfo'),
  (2, 'Payment Methods', 0, 'TransactionAcPayment'),
  (3, 'GST/SST Tax Codes', 0, 'TransactionAcGstTax'),
  (4, 'Out Of Stock', 0, 'StockOutOfStock'),
  (5, 'Cash Sales (E-Menu / F&B)', 0, 'TransactionCashSales'),
  (6, 'SolvaDex O2O Cash Sales', 0, 'SolvaDexCashSales'),
  (7, 'Magento Orders', 0, 'MagentoOrders'),
  (8, 'GrabMart Orders', 0, 'GrabMartCashSales');

INSERT INTO AcPOSApiObjectSecurityAs (AcPOSApiObjectSecurityID, AcPOSApiObjectID, AcPOSApiObjectSecurityDesc) VALUES
  ('SystemInfo.ACCESS', 'SystemInfo', 'Access'),
  ('SystemInfo.UPDATE', 'SystemInfo', 'Update'),
  ('TransactionAcPayment.ACCESS', 'TransactionAcPayment', 'Access'),
  ('TransactionAcGstTax.ACCESS', 'TransactionAcGstTax', 'Access'),
  ('StockOutOfStock.ACCESS', 'StockOutOfStock', 'Access'),
  ('TransactionCashSales.ACCESS', 'TransactionCashSales', 'Access'),
  ('TransactionCashSales.ADD', 'TransactionCashSales', 'Add'),
  ('SolvaDexCashSales.ACCESS', 'SolvaDexCashSales', 'Access'),
  ('SolvaDexCashSales.ADD', 'SolvaDexCashSales', 'Add'),
  ('SolvaDexCashSales.UPDATE', 'SolvaDexCashSales', 'Update'),
  ('MagentoOrders.ADD', 'MagentoOrders', 'Add'),
  ('GrabMartCashSales.ADD', 'GrabMartCashSales', 'Add');
