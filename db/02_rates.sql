-- NSE SLBM rates and INEX closing rates.
create table Master_Equity (
  Equity_SeriesID serial primary key,
  Equity_ExchSegmentID int not null,
  Equity_TickerSymbol varchar(30) not null,
  Equity_Series varchar(5) not null,
  Equity_Name varchar(100)
);
create table Master_Commodity (
  Commodity_ProductSeriesID serial primary key,
  Commodity_ExchangeSegmentID int not null,
  Commodity_TickerSymbol varchar(30) not null,
  Commodity_ExpiryDate date not null
);
create table Trans_SLBMRates (
  SLBMRates_Date date not null,
  SLBMRates_ProductSeriesID int not null references Master_Equity,
  SLBMRates_Rate numeric(18,4) not null,
  SLBMRates_ModifyUser int,
  SLBMRates_ModifyDateTime timestamp default localtimestamp,
  primary key (SLBMRates_Date, SLBMRates_ProductSeriesID)
);
create table Trans_INEXClosingRates (
  INEXClosingRates_Date date not null,
  INEXClosingRates_ProductSeriesID int not null references Master_Commodity,
  INEXClosingRates_ClosePrice numeric(18,4) not null,
  INEXClosingRates_ModifyUser int,
  INEXClosingRates_ModifyDateTime timestamp default localtimestamp,
  primary key (INEXClosingRates_Date, INEXClosingRates_ProductSeriesID)
);

-- the lines of a CSV file with one header line, numbered from 1, blank lines left out
create function csv_lines(filepath text) returns table(n bigint, line text) language sql stable as $$
  select n - 1, l from regexp_split_to_table(pg_read_file(filepath), E'\r?\n') with ordinality f(l, n)
  where n > 1 and trim(l) <> ''
$$;

-- file: Date,Symbol,Series,Rate; rows of known products replace that day's rate
create function SLBM_BhavCopy(module text, filepath text, modifyuser text) returns setof refcursor language plpgsql as $$
declare imported refcursor; missing refcursor; n int;
begin
  create temp table slbm_file on commit drop as
    select trim(split_part(line, ',', 1))::date as rate_date, upper(trim(split_part(line, ',', 2))) as symbol,
           upper(trim(split_part(line, ',', 3))) as series, trim(split_part(line, ',', 4))::numeric as rate, e.Equity_SeriesID as id
    from csv_lines(filepath) left join Master_Equity e
      on e.Equity_TickerSymbol = upper(trim(split_part(line, ',', 2))) and e.Equity_Series = upper(trim(split_part(line, ',', 3)));
  delete from Trans_SLBMRates r using slbm_file f where r.SLBMRates_ProductSeriesID = f.id and r.SLBMRates_Date = f.rate_date;
  insert into Trans_SLBMRates (SLBMRates_Date, SLBMRates_ProductSeriesID, SLBMRates_Rate, SLBMRates_ModifyUser)
    select rate_date, id, rate, modifyuser::int from slbm_file where id is not null;
  get diagnostics n = row_count;
  open imported for select n || ' record(s) imported' as "Status";
  return next imported;
  open missing for select symbol as "Symbol", series as "Series" from slbm_file where id is null;
  return next missing;
end $$;

-- file: Date,Symbol,ExpiryDate,ClosePrice; rows of known products replace that day's rate
create function Import_INEXClosingRates(module text, filepath text, modifyuser text) returns setof refcursor language plpgsql as $$
declare imported refcursor; missing refcursor; n int;
begin
  create temp table inex_file on commit drop as
    select trim(split_part(line, ',', 1))::date as rate_date, upper(trim(split_part(line, ',', 2))) as symbol,
           trim(split_part(line, ',', 3))::date as expiry, trim(split_part(line, ',', 4))::numeric as price, c.Commodity_ProductSeriesID as id
    from csv_lines(filepath) left join Master_Commodity c
      on c.Commodity_TickerSymbol = upper(trim(split_part(line, ',', 2))) and c.Commodity_ExpiryDate = trim(split_part(line, ',', 3))::date;
  delete from Trans_INEXClosingRates r using inex_file f where r.INEXClosingRates_ProductSeriesID = f.id and r.INEXClosingRates_Date = f.rate_date;
  insert into Trans_INEXClosingRates (INEXClosingRates_Date, INEXClosingRates_ProductSeriesID, INEXClosingRates_ClosePrice, INEXClosingRates_ModifyUser)
    select rate_date, id, price, modifyuser::int from inex_file where id is not null;
  get diagnostics n = row_count;
  open imported for select n || ' record(s) imported' as "Status";
  return next imported;
  open missing for select symbol as "Symbol", expiry as "ExpiryDate" from inex_file where id is null;
  return next missing;
end $$;

insert into Master_Equity (Equity_ExchSegmentID, Equity_TickerSymbol, Equity_Series, Equity_Name) values
  (1, 'INFY', 'EQ', 'Infosys Ltd'), (1, 'TCS', 'EQ', 'Tata Consultancy Services Ltd'), (1, 'SBIN', 'EQ', 'State Bank of India');
insert into Master_Commodity (Commodity_ExchangeSegmentID, Commodity_TickerSymbol, Commodity_ExpiryDate) values
  (27, 'GOLD1G', '2026-12-31'), (27, 'SILVER1KG', '2026-12-31');
