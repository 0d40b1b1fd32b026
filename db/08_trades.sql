-- Settlements, clients and their cash-market trades (and the commodity trades read for other segments).
create table Master_Settlements (
  Settlements_Number varchar(7) not null,
  Settlements_TypeSuffix char(1) not null,
  Settlements_ExchangeSegmentID int not null,
  Settlements_StartDateTime timestamp not null,
  Settlements_FundsPayin timestamp,
  Settlements_EndDateTime timestamp,
  primary key (Settlements_Number, Settlements_TypeSuffix, Settlements_ExchangeSegmentID)
);
create table Master_Clients (
  Clients_ID varchar(20) primary key,
  Clients_Name varchar(100) not null,
  Clients_UCC varchar(20),
  Clients_BranchID int
);
create table Trans_CustomerTrades (
  CustomerTrades_ID serial primary key,
  CustomerTrades_CompanyID varchar(20) not null,
  CustomerTrades_ExchangeSegment int not null,
  CustomerTrades_BranchID int,
  CustomerTrades_CustomerID varchar(20) not null references Master_Clients,
  CustomerTrades_ProductSeriesID int not null references Master_Equity,
  CustomerTrades_TradeDate date not null,
  CustomerTrades_SettlementNumber varchar(7),
  CustomerTrades_SettlementType char(1),
  CustomerTrades_UnitPriceQuantity numeric(18,4) not null,  -- negative for a sale
  CustomerTrades_UnitPrice numeric(18,4) not null,
  CustomerTrades_UnitBrokerage numeric(18,4) not null default 0,
  CustomerTrades_NetRatePerUnit numeric(18,4),
  CustomerTrades_TotalBrokerage numeric(18,4) not null default 0,
  CustomerTrades_ModifyUser int,
  CustomerTrades_ModifyDateTime timestamp
);
create table Trans_ComCustomerTrades (
  ComCustomerTrades_ID serial primary key,
  ComCustomerTrades_CompanyID varchar(20) not null,
  ComCustomerTrades_ExchangeSegment int not null,
  ComCustomerTrades_BranchID int,
  ComCustomerTrades_CustomerID varchar(20) not null,
  ComCustomerTrades_ProductSeriesID int not null references Master_Commodity,
  ComCustomerTrades_TradeDate date not null,
  ComCustomerTrades_SettlementNumber varchar(7),
  ComCustomerTrades_SettlementType char(1),
  ComCustomerTrades_UnitPriceQuantity numeric(18,4) not null,
  ComCustomerTrades_UnitPrice numeric(18,4) not null
);

-- the client's trades of the instruments (comma-separated series ids) on that date and settlement
create function SP_BrokerageChangeDisplayNSECM(segment text, companyid text, mastersegment text, client text, date timestamp, settno text,
    setttype text, instrument text)
returns table ("CustomerTrades_ID" int, "Symbol" text, "CustomerTrades_UnitPriceQuantity" text, "UnitPrice" text, "UnitBrokerage" numeric,
    "NetRatePerUnit" numeric) language sql as $$
  select t.CustomerTrades_ID, e.Equity_TickerSymbol || ' ' || e.Equity_Series, t.CustomerTrades_UnitPriceQuantity::text, t.CustomerTrades_UnitPrice::text,
         t.CustomerTrades_UnitBrokerage, coalesce(t.CustomerTrades_NetRatePerUnit, t.CustomerTrades_UnitPrice)
  from Trans_CustomerTrades t join Master_Equity e on e.Equity_SeriesID = t.CustomerTrades_ProductSeriesID
  where t.CustomerTrades_CompanyID = companyid and t.CustomerTrades_ExchangeSegment = segment::int and e.Equity_ExchSegmentID = mastersegment::int
    and t.CustomerTrades_CustomerID = client and t.CustomerTrades_TradeDate = date::date and t.CustomerTrades_SettlementNumber = settno
    and t.CustomerTrades_SettlementType = setttype and t.CustomerTrades_ProductSeriesID = any (string_to_array(instrument, ',')::int[])
  order by e.Equity_TickerSymbol, t.CustomerTrades_ID
$$;

-- allbrkgdata: <NewDataSet><Table> rows of CustomertradesId, UNITBRKG, NETRATEPERUNIT, QTY, CALTYPE; rows marked M are updated and returned
create function SP_BrokerageChangeNSECM(allbrkgdata text, segment text, companyid text, client text, date timestamp, mastersegment text, createuser text)
returns table ("CustomerTrades_ID" int) language sql as $$
  update Trans_CustomerTrades t set CustomerTrades_UnitBrokerage = x.unit, CustomerTrades_NetRatePerUnit = x.net,
      CustomerTrades_TotalBrokerage = x.unit * abs(t.CustomerTrades_UnitPriceQuantity), CustomerTrades_ModifyUser = createuser::int,
      CustomerTrades_ModifyDateTime = localtimestamp
  from (select xml_text(r, 'CustomertradesId')::int as id, xml_text(r, 'UNITBRKG')::numeric as unit, xml_text(r, 'NETRATEPERUNIT')::numeric as net
        from unnest(xpath('/NewDataSet/Table', allbrkgdata::xml)) r where xml_text(r, 'CALTYPE') = 'M') x
  where t.CustomerTrades_ID = x.id and t.CustomerTrades_CompanyID = companyid and t.CustomerTrades_ExchangeSegment = segment::int
    and t.CustomerTrades_CustomerID = client and t.CustomerTrades_TradeDate = date::date
  returning t.CustomerTrades_ID
$$;

insert into Master_Settlements values ('2026235', 'N', 1, '2026-12-10', '2026-12-11', '2026-12-10');
insert into Master_Clients values ('CL0000001', 'Vikram Rao', 'VR1001', 1), ('CL0000002', 'Meena Iyer', 'MI1002', 2), ('CL0000003', 'Farhan Ali', 'FA1003', 3);
insert into Trans_CustomerTrades (CustomerTrades_CompanyID, CustomerTrades_ExchangeSegment, CustomerTrades_BranchID, CustomerTrades_CustomerID,
    CustomerTrades_ProductSeriesID, CustomerTrades_TradeDate, CustomerTrades_SettlementNumber, CustomerTrades_SettlementType,
    CustomerTrades_UnitPriceQuantity, CustomerTrades_UnitPrice) values
  ('COR0000001', 1, 1, 'CL0000001', 1, '2026-12-10', '2026235', 'N', 1200, 1500.25),
  ('COR0000001', 1, 1, 'CL0000001', 1, '2026-12-10', '2026235', 'N', -400, 1510.5),
  ('COR0000001', 1, 1, 'CL0000001', 2, '2026-12-10', '2026235', 'N', 10, 3400.1275),
  ('COR0000001', 1, 2, 'CL0000002', 3, '2026-12-10', '2026235', 'N', 50, 820);
