-- Stored procedures the program calls, written from what the callers send and expect (notes/procs.md).
-- Parameter names are the callers' names without '@'; a parameter the caller leaves out arrives as NULL and
-- means its default. A DataTable (table-valued) parameter arrives as JSON text: an array of row objects keyed by
-- column name. Writing procedures end with their INSERT/UPDATE, so the affected-row count is the rows written.
-- Column references are always qualified: an unqualified name that equals a parameter means the parameter.
DELIMITER //

-- New E-menu/F&B hold bill (J-18). Totals start at the caller's Amount and grow with each DirectCreateCashSaleD.
CREATE PROCEDURE DirectCreateCashSaleM(DocumentNo VARCHAR(100), CreateDate DATETIME, MemberCardNo VARCHAR(100),
  CustomerFirstName VARCHAR(100), CustomerLastName VARCHAR(100), Cashier VARCHAR(100), Remark VARCHAR(100),
  VendorChannel VARCHAR(100), TaxCode VARCHAR(100), Amount DOUBLE, TableNo VARCHAR(100), Pax INT, TotalQuantity INT,
  Status VARCHAR(10), RoundCent DOUBLE, ServiceChargeAmount DOUBLE, Discount DOUBLE, AcDocumentChannelOrderID VARCHAR(100),
  IsGstReg VARCHAR(10), IsEnableSLT VARCHAR(10), IsEnableSVT VARCHAR(10), PaymentType VARCHAR(100), PaymentAmount DOUBLE)
INSERT INTO AcCSM (DocumentNo, DocumentDate, DocumentTime, CreateDate, CreateBy, Terminal, InCardNo, CustomerName,
  Cashier, Remark, AcDocumentChannelID, AcDocumentChannelOrderID, Amount, NetAmount, TableNo, Pax, TotalQty, Status,
  IsHold, CentBalance, Tax1, Discount, IsGSTReg, IsEnableSLT, IsEnableSVT, fGstRate, Cash, Card, Other, Void, IsSync)
SELECT DocumentNo, DATE(CreateDate), CreateDate, CreateDate, 'E-MENU', (SELECT s.WebApiTerminal FROM SysSetting s LIMIT 1),
  MemberCardNo, NULLIF(CONCAT_WS(' ', NULLIF(CustomerFirstName, ''), NULLIF(CustomerLastName, '')), ''), Cashier,
  Remark, VendorChannel, AcDocumentChannelOrderID, IFNULL(Amount, 0), IFNULL(Amount, 0), TableNo, IFNULL(Pax, 0),
  IFNULL(TotalQuantity, 0), IFNULL(Status, 'O'), IF(IFNULL(Status, 'O') = 'O', 'Y', 'N'), IFNULL(RoundCent, 0),
  IFNULL(ServiceChargeAmount, 0), IFNULL(Discount, 0), IFNULL(IsGstReg, 'N'), IFNULL(IsEnableSLT, 'N'),
  IFNULL(IsEnableSVT, 'N'), (SELECT g.GSTTax FROM AcGstTax g WHERE g.AcGstTaxCode = TaxCode),
  IF(PaymentType = 'CASH', PaymentAmount, 0), IF(PaymentType = 'CARD', PaymentAmount, 0),
  IF(PaymentType NOT IN ('', 'CASH', 'CARD'), PaymentAmount, 0), 'N', 'N' //

-- One E-menu line or modifier (J-18); adds it to the master's totals. With IsUseAPIStockID = 'Y' the line is
-- the given StockID (a text-only modifier under its parent's stock), otherwise the stock of Barcode (or of an
-- alternate barcode). The kitchen printer is the stock category's printer. IsEnableServiceCharge has no AcCSD
-- column and is ignored.
CREATE PROCEDURE DirectCreateCashSaleD(DocumentNo VARCHAR(100), ItemNo INT, PositionNo INT, Barcode VARCHAR(100),
  TableNo VARCHAR(100), Description VARCHAR(255), Price DOUBLE, PriceWithTax DOUBLE, TotalPriceWithoutTax DOUBLE,
  ItemTotal DOUBLE, ItemTotalWithTax DOUBLE, Discount DOUBLE, TotalDiscountBeforeTax DOUBLE, TotalDiscountAfterTax DOUBLE,
  TaxAmount DOUBLE, Quantity INT, TaxCode VARCHAR(100), CreateDate DATETIME, IsModifier VARCHAR(10),
  AcDocumentChannelID VARCHAR(100), Type VARCHAR(100), ModifierGroup VARCHAR(100), RecNo VARCHAR(100),
  IsUseAPIStockID VARCHAR(10), StockID VARCHAR(100), UOM VARCHAR(100), IsEnableServiceCharge VARCHAR(10),
  sIsGSTCom VARCHAR(10), IsGstTaxExc VARCHAR(10))
BEGIN
  UPDATE AcCSM c SET c.Amount = IFNULL(c.Amount, 0) + IFNULL(ItemTotal, 0),
    c.NetAmount = IFNULL(c.NetAmount, 0) + IFNULL(ItemTotalWithTax, 0), c.fGSTAmt = IFNULL(c.fGSTAmt, 0) + IFNULL(TaxAmount, 0)
    WHERE c.DocumentNo = DocumentNo;
  INSERT INTO AcCSD (DocumentNo, ItemNo, PositionNo, StockID, BarCode, UOM, TableNo, Notes, Qty, UomQty, Price, PriceWOGST,
    PriceWGST, PriceInput, ItemAmount, Discount, DiscountWOGST, DiscountWGST, ItemTotal, ItemTotalWGST, fGSTAmt,
    AcGstTaxCode, fGstRate, TaxPerc, sIsGSTCom, IsGstTaxExc, IsModifier, ModifierGroup, Type, RecNo, AcDocumentChannelID,
    OrderTerminal, Printer, PrinterGroup, IsPrint, KitchenItemPrintCount, IsCookDone, IsCookProgress, CreateBy, CreateDate)
  SELECT DocumentNo, ItemNo, PositionNo, IFNULL(s.Code, NULLIF(StockID, '')), NULLIF(Barcode, ''), IFNULL(s.Uom, NULLIF(UOM, '')),
    TableNo, Description, Quantity, Quantity, Price, Price, PriceWithTax, Price, TotalPriceWithoutTax, Discount,
    TotalDiscountBeforeTax, TotalDiscountAfterTax, ItemTotal, ItemTotalWithTax, TaxAmount, TaxCode, g.GSTTax, g.GSTTax,
    IFNULL(sIsGSTCom, 'Y'), IFNULL(IsGstTaxExc, 'N'), IFNULL(IsModifier, 'N'), ModifierGroup, Type, RecNo,
    AcDocumentChannelID, m.Terminal, IFNULL(c.Printer1, 0), IFNULL(p.PrinterGroup, 0), 'N', 0, 'N', 'N', 'E-MENU', CreateDate
  FROM (SELECT 1) x
    LEFT JOIN AcCSM m ON m.DocumentNo = DocumentNo
    LEFT JOIN AcStkMultiBarcode b ON b.BarCode = Barcode
    LEFT JOIN AcStkAll s ON IF(IsUseAPIStockID = 'Y', s.Code = StockID,
      s.BarCode = Barcode OR (s.Code = b.StockID AND s.Uom = b.Uom))
    LEFT JOIN AcCAT c ON c.Code = s.Category
    LEFT JOIN AcMultiPrinter p ON p.Code = c.Printer1
    LEFT JOIN AcGstTax g ON g.AcGstTaxCode = TaxCode
  LIMIT 1;
END //

-- New SolvaDex/O2O hold bill (J-26) from the one-row ROCreateCashSaleM DataTable.
CREATE PROCEDURE ROCreateCashSaleM(ROCashSaleMaster LONGTEXT)
INSERT INTO AcCSM (DocumentNo, DocumentDate, DocumentTime, CreateBy, CreateDate, Terminal, TableNo, Pax, TotalQty,
  Amount, fGSTAmt, NetAmount, CentBalance, CustomerName, ShipAddress1, ShipAddress2, ShipAddress3, ShipAddress4,
  ShipTel1, Type, Remark, SolvaDexOrderID, Email, SolvaDexPaymentStatus, InCardNo, InCardPointRedeem,
  InCardPointCollect, InCardRedeemAmount, ShipAttention, AcDocumentChannelID, AcDocumentChannelOrderID, Status,
  IsHold, OrderStatus, Void, IsSync)
SELECT j.HoldBillNo, DATE(j.DocumentDate), j.DocumentDate, j.CreateBy, j.CreateDate, j.TerminalID, j.TableNo, j.Pax,
  j.TotalQty, j.Amount, ROUND(j.GSTAmount - j.Amount, 2), j.NetAmount, j.RoundCent, j.CustomerName, j.Address1, j.Address2,
  j.Address3, j.Address4, j.Handphone, j.Type, j.Remark, j.SolvaDexOrderID, j.Email, j.SolvaDexPaymentStatus,
  j.InCardNo, j.InCardPointRedeem, j.InCardPointCollect, j.InCardRedeemAmount, j.ShipAttention, j.VendorChannelID,
  j.SolvaDexOrderID, 'O', 'Y', 'Pending', 'N', 'N'
FROM JSON_TABLE(ROCashSaleMaster, '$[*]' COLUMNS (HoldBillNo VARCHAR(100) PATH '$.HoldBillNo',
  DocumentDate DATETIME PATH '$.DocumentDate', CreateBy VARCHAR(100) PATH '$.CreateBy',
  CreateDate DATETIME PATH '$.CreateDate', TerminalID VARCHAR(100) PATH '$.TerminalID',
  TableNo VARCHAR(100) PATH '$.TableNo', Pax INT PATH '$.Pax', TotalQty DOUBLE PATH '$.TotalQty',
  Amount DOUBLE PATH '$.Amount', GSTAmount DOUBLE PATH '$.GSTAmount', NetAmount DOUBLE PATH '$.NetAmount',
  RoundCent DOUBLE PATH '$.RoundCent', CustomerName VARCHAR(100) PATH '$.CustomerName',
  Address1 VARCHAR(100) PATH '$.Address1', Address2 VARCHAR(100) PATH '$.Address2',
  Address3 VARCHAR(100) PATH '$.Address3', Address4 VARCHAR(100) PATH '$.Address4',
  Handphone VARCHAR(100) PATH '$.Handphone', Type VARCHAR(100) PATH '$.Type', Remark VARCHAR(100) PATH '$.Remark',
  SolvaDexOrderID VARCHAR(100) PATH '$.SolvaDexOrderID', Email VARCHAR(100) PATH '$.Email',
  SolvaDexPaymentStatus VARCHAR(100) PATH '$.SolvaDexPaymentStatus', InCardNo VARCHAR(100) PATH '$.InCardNo',
  InCardPointRedeem INT PATH '$.InCardPointRedeem', InCardPointCollect INT PATH '$.InCardPointCollect',
  InCardRedeemAmount DOUBLE PATH '$.InCardRedeemAmount', ShipAttention VARCHAR(100) PATH '$.ShipAttention',
  VendorChannelID VARCHAR(100) PATH '$.VendorChannelID')) j //

-- One SolvaDex/O2O line (J-26) from the one-row ROCreateCashSaleDetail DataTable.
CREATE PROCEDURE ROCreateCashSaleD(ROCashSaleDetail LONGTEXT)
INSERT INTO AcCSD (DocumentNo, ItemNo, PositionNo, StockID, BarCode, UOM, Notes, Qty, UomQty, Price, PriceWOGST,
  PriceWGST, PriceInput, ItemAmount, Discount, DiscountWGST, ItemTotal, ItemTotalWGST, fGSTAmt, fGstRate, TaxPerc,
  AcGstTaxCode, IsModifier, RecNo, OrderTerminal, Printer, PrinterGroup, IsDiscPrice, IsPrint, KitchenItemPrintCount,
  IsCookDone, IsCookProgress, CreateBy, CreateDate)
SELECT j.HoldBillNo, j.ItemNo, j.PositionNo, s.Code, j.BarCode, s.Uom, j.Description, j.Qty, j.Qty, j.Price, j.Price,
  j.PriceWGST, j.Price, j.ItemAmount, j.Discount, j.DiscountWGST, j.ItemTotal, j.ItemTotalWGST, j.ItemGSTAmt,
  j.ItemGSTRate, j.ItemGSTRate, j.ItemGSTCode, IFNULL(j.IsModifier, 'N'), j.ItemNo,
  (SELECT NULLIF(t.SolvaDexTerminal, '') FROM SysSetting t LIMIT 1), IFNULL(c.Printer1, 0), IFNULL(p.PrinterGroup, 0),
  'N', 'N', 0, 'N', 'N', j.CreateBy, j.CreateDate
FROM JSON_TABLE(ROCashSaleDetail, '$[*]' COLUMNS (HoldBillNo VARCHAR(100) PATH '$.HoldBillNo', ItemNo INT PATH '$.ItemNo',
  CreateBy VARCHAR(100) PATH '$.CreateBy', CreateDate DATETIME PATH '$.CreateDate', BarCode VARCHAR(100) PATH '$.BarCode',
  Description VARCHAR(255) PATH '$.Description', Qty DOUBLE PATH '$.Qty', Price DOUBLE PATH '$.Price',
  ItemAmount DOUBLE PATH '$.ItemAmount', Discount DOUBLE PATH '$.Discount', ItemTotal DOUBLE PATH '$.ItemTotal',
  PriceWGST DOUBLE PATH '$.PriceWGST', DiscountWGST DOUBLE PATH '$.DiscountWGST',
  ItemTotalWGST DOUBLE PATH '$.ItemTotalWGST', ItemGSTAmt DOUBLE PATH '$.ItemGSTAmt',
  ItemGSTRate DOUBLE PATH '$.ItemGSTRate', ItemGSTCode VARCHAR(100) PATH '$.ItemGSTCode',
  IsModifier VARCHAR(10) PATH '$.IsModifier', PositionNo INT PATH '$.PositionNo')) j
  LEFT JOIN AcStkMultiBarcode b ON b.BarCode = j.BarCode
  LEFT JOIN AcStkAll s ON s.BarCode = j.BarCode OR (s.Code = b.StockID AND s.Uom = b.Uom)
  LEFT JOIN AcCAT c ON c.Code = s.Category
  LEFT JOIN AcMultiPrinter p ON p.Code = c.Printer1 //

-- One SolvaDex/O2O modifier line (J-26), under its parent's PositionNo; StockID and Printer come from the caller.
CREATE PROCEDURE ROCreateCashSaleDModifier(StockID VARCHAR(100), UomQty INT, RecNo VARCHAR(100), OrderTerminal VARCHAR(100),
  TaxPerc VARCHAR(20), Printer VARCHAR(20), IsDiscPrice VARCHAR(10), sIsGSTCom VARCHAR(10), HoldBillNo VARCHAR(100),
  ItemNo INT, CreateBy VARCHAR(100), CreateDate DATETIME, BarCode VARCHAR(100), Description VARCHAR(255), Qty DOUBLE,
  Price DOUBLE, ItemAmount DOUBLE, Discount DOUBLE, ItemTotal DOUBLE, PriceWGST DOUBLE, DiscountWGST DOUBLE,
  ItemTotalWGST DOUBLE, ItemGSTAmt DOUBLE, ItemGSTRate DOUBLE, ItemGSTCode VARCHAR(100), IsModifier VARCHAR(10),
  PositionNo INT)
INSERT INTO AcCSD (DocumentNo, ItemNo, PositionNo, StockID, BarCode, UOM, Notes, Qty, UomQty, Price, PriceWOGST,
  PriceWGST, PriceInput, ItemAmount, Discount, DiscountWGST, ItemTotal, ItemTotalWGST, fGSTAmt, fGstRate, TaxPerc,
  AcGstTaxCode, IsModifier, RecNo, OrderTerminal, Printer, PrinterGroup, IsDiscPrice, sIsGSTCom, IsPrint,
  KitchenItemPrintCount, IsCookDone, IsCookProgress, CreateBy, CreateDate)
SELECT HoldBillNo, ItemNo, PositionNo, StockID, BarCode, s.Uom, Description, Qty, UomQty, Price, Price, PriceWGST, Price,
  ItemAmount, Discount, DiscountWGST, ItemTotal, ItemTotalWGST, ItemGSTAmt, ItemGSTRate, TaxPerc, ItemGSTCode,
  IFNULL(IsModifier, 'Y'), RecNo, OrderTerminal, IFNULL(Printer, 0), IFNULL(p.PrinterGroup, 0), IsDiscPrice, sIsGSTCom,
  'N', 0, 'N', 'N', CreateBy, CreateDate
FROM (SELECT 1) x
  LEFT JOIN AcStkAll s ON s.BarCode = BarCode
  LEFT JOIN AcMultiPrinter p ON p.Code = Printer
LIMIT 1 //

-- O2O order status (J-19): the online order and its cash-sale master (read back by J-20).
CREATE PROCEDURE ROUpdateCashSaleStatus(DocumentNo VARCHAR(100), status VARCHAR(50))
BEGIN
  UPDATE AcSolvaDexOnlineOrder o SET o.OrderStatus = status WHERE o.AcSolvaDexOnlineOrderID = DocumentNo;
  UPDATE AcCSM c SET c.OrderStatus = status, c.EditDate = NOW() WHERE c.DocumentNo = DocumentNo;
END //

-- Gives the API user a row for every object-security right the user lacks, IsAllow = allowedValue (J-31, J-33).
CREATE PROCEDURE pfPosApiUserSecurityAddNewOnly(userId VARCHAR(100), allowedValue VARCHAR(10), CreateBy VARCHAR(100))
INSERT INTO AcPOSApiUserSecurityAs (AcPosApiUserSecurityAsID, AcPosApiUserID, AcPosApiObjectID, AcPosApiObjectSecurityID,
  IsAllow, CreateBy, CreateDate, EditBy, EditDate, Stamp)
SELECT UUID(), userId, o.AcPOSApiObjectID, o.AcPOSApiObjectSecurityID, allowedValue, CreateBy, NOW(), CreateBy, NOW(), 0
FROM AcPOSApiObjectSecurityAs o
WHERE NOT EXISTS (SELECT 1 FROM AcPOSApiUserSecurityAs u
  WHERE u.AcPosApiUserID = userId AND u.AcPosApiObjectSecurityID = o.AcPOSApiObjectSecurityID) //

-- Report data: the hold bill with its lines (HoldSales.mrt).
CREATE PROCEDURE pfRpPosCashSales(DocumentNo VARCHAR(100))
SELECT m.DocumentNo, m.DocumentDate, m.DocumentTime, m.Terminal, m.TableNo, m.Pax, m.Cashier, m.CustomerName, m.Remark,
  m.Amount, m.Discount, m.Tax1 AS ServiceCharge, m.fGSTAmt, m.NetAmount, m.CentBalance, m.Status, d.ItemNo, d.PositionNo,
  d.StockID, d.BarCode, IFNULL(d.Notes, s.Description) AS Description, d.Qty, d.UOM, d.Price, d.Discount AS ItemDiscount,
  d.ItemTotal, d.IsModifier, d.Type
FROM AcCSM m JOIN AcCSD d ON d.DocumentNo = m.DocumentNo LEFT JOIN AcStkAll s ON s.Code = d.StockID AND s.Uom = d.UOM
WHERE m.DocumentNo = DocumentNo ORDER BY d.PositionNo, d.ItemNo //

-- Report data: the bill's lines not yet printed for kitchen printer PrinterNo ('0' = every printer) (Kitchen.mrt).
CREATE PROCEDURE pfRpPosKitchen(DocumentNo VARCHAR(100), PrinterNo VARCHAR(20))
SELECT m.DocumentNo, m.DocumentTime, m.Terminal, m.TableNo, m.Pax, m.Cashier, m.Remark, d.ItemNo, d.PositionNo,
  IFNULL(d.Notes, s.Description) AS Description, d.Qty AS qty, d.UOM, d.IsModifier, d.Type, d.Printer, p.PrinterName
FROM AcCSM m JOIN AcCSD d ON d.DocumentNo = m.DocumentNo LEFT JOIN AcStkAll s ON s.Code = d.StockID AND s.Uom = d.UOM
  LEFT JOIN AcMultiPrinter p ON p.Code = d.Printer
WHERE m.DocumentNo = DocumentNo AND d.IsPrint = 'N' AND (PrinterNo = '0' OR d.Printer = PrinterNo)
ORDER BY d.PositionNo, d.ItemNo //

-- Report data: the bill's lines not yet printed for one printer group; PrinterName is echoed (PrinterName2 unused).
CREATE PROCEDURE pfRpPosKitchenPrinterGroup(DocumentNo VARCHAR(100), PrinterGroup INT, PrinterName VARCHAR(255),
  PrinterName2 VARCHAR(255))
SELECT m.DocumentNo, m.DocumentTime, m.Terminal, m.TableNo, m.Pax, m.Cashier, m.Remark, d.ItemNo, d.PositionNo,
  IFNULL(d.Notes, s.Description) AS Description, d.Qty AS qty, d.UOM, d.IsModifier, d.Type, d.PrinterGroup,
  PrinterName AS PrinterName
FROM AcCSM m JOIN AcCSD d ON d.DocumentNo = m.DocumentNo LEFT JOIN AcStkAll s ON s.Code = d.StockID AND s.Uom = d.UOM
WHERE m.DocumentNo = DocumentNo AND d.IsPrint = 'N' AND d.PrinterGroup = PrinterGroup
ORDER BY d.PositionNo, d.ItemNo //

-- Report data: a Magento order with its lines (MagentoOrder.mrt).
CREATE PROCEDURE pfRpMagentoOrder(MG_Increment_ID VARCHAR(100))
SELECT m.AcMagentoOrderMID, m.MG_Increment_ID, m.MG_Created_At, m.OrderDate, m.MG_Customer_Firstname,
  m.MG_Customer_Lastname, m.MG_Customer_Email, m.MG_Address_Telephone, m.MG_Address_Street, m.MG_Address_City,
  m.MG_Address_Postcode, m.MG_Address_Region, m.MG_Shipping_Description, m.MG_Payment_Method, m.MG_Ext_O2O_Type,
  m.MG_Ext_Collection_Code, m.MG_Subtotal_Incl_Tax, m.MG_Shipping_Incl_Tax, m.MG_Discount_Amount, m.MG_Tax_Amount,
  m.MG_Grand_Total, d.ItemNo, d.AcStockID, d.AcStockUOMID, d.MG_SKU, d.MG_Name, d.MG_Qty_Ordered,
  d.MG_Price_Incl_Tax, d.MG_Discount_Amount AS MG_Item_Discount_Amount, d.MG_Row_Total_Incl_Tax
FROM AcMagentoOrderM m LEFT JOIN AcMagentoOrderD d ON d.AcMagentoOrderMID = m.AcMagentoOrderMID
WHERE m.MG_Increment_ID = MG_Increment_ID ORDER BY d.ItemNo //

DELIMITER ;
