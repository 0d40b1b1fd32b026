-- Marex margin files.
create table Trans_MarexMargin (
  MarexMargin_CompanyID varchar(20) not null,
  MarexMargin_SegmentID int not null,
  MarexMargin_FinYear varchar(10) not null,
  MarexMargin_Account varchar(30) not null,
  MarexMargin_Currency varchar(5) not null,
  MarexMargin_CashBalance numeric(18,4),
  MarexMargin_InitialMargin numeric(18,4),
  MarexMargin_MaintenanceMargin numeric(18,4),
  MarexMargin_VariationMargin numeric(18,4),
  MarexMargin_NetEquity numeric(18,4),
  MarexMargin_ModifyUser int,
  MarexMargin_ModifyDateTime timestamp default localtimestamp
);

-- file: Account,Currency,CashBalance,InitialMargin,MaintenanceMargin,VariationMargin,NetEquity
-- importtype M: the file's rows replace the stored ones of that company, segment and year, and are returned;
-- importtype C: per file row the file's and the stored amounts, all rows (type A) or those that differ (type D)
create function Import_MarexMargin(filepath text, companyid text, segmentid text, modifyuser text, importtype text, type text, finyear text)
returns setof refcursor language plpgsql as $$
declare result refcursor;
begin
  create temp table marex_file on commit drop as
    select trim(split_part(line, ',', 1)) as account, trim(split_part(line, ',', 2)) as currency,
           nullif(trim(split_part(line, ',', 3)), '')::numeric as cash, nullif(trim(split_part(line, ',', 4)), '')::numeric as initial,
           nullif(trim(split_part(line, ',', 5)), '')::numeric as maintenance, nullif(trim(split_part(line, ',', 6)), '')::numeric as variation,
           nullif(trim(split_part(line, ',', 7)), '')::numeric as equity, n
    from csv_lines(filepath);
  if importtype = 'M' then
    delete from Trans_MarexMargin where MarexMargin_CompanyID = companyid and MarexMargin_SegmentID = segmentid::int and MarexMargin_FinYear = finyear;
    insert into Trans_MarexMargin (MarexMargin_CompanyID, MarexMargin_SegmentID, MarexMargin_FinYear, MarexMargin_Account, MarexMargin_Currency,
        MarexMargin_CashBalance, MarexMargin_InitialMargin, MarexMargin_MaintenanceMargin, MarexMargin_VariationMargin, MarexMargin_NetEquity, MarexMargin_ModifyUser)
      select companyid, segmentid::int, finyear, account, currency, cash, initial, maintenance, variation, equity, modifyuser::int from marex_file order by n;
    open result for select * from Trans_MarexMargin
      where MarexMargin_CompanyID = companyid and MarexMargin_SegmentID = segmentid::int and MarexMargin_FinYear = finyear;
  else
    open result for
      select f.account as "Account", f.currency as "Currency",
             f.cash as "Cash Balance (File)", m.MarexMargin_CashBalance as "Cash Balance (Stored)",
             f.initial as "Initial Margin (File)", m.MarexMargin_InitialMargin as "Initial Margin (Stored)",
             f.maintenance as "Maintenance Margin (File)", m.MarexMargin_MaintenanceMargin as "Maintenance Margin (Stored)",
             f.variation as "Variation Margin (File)", m.MarexMargin_VariationMargin as "Variation Margin (Stored)",
             f.equity as "Net Equity (File)", m.MarexMargin_NetEquity as "Net Equity (Stored)"
      from marex_file f left join Trans_MarexMargin m
        on m.MarexMargin_CompanyID = companyid and m.MarexMargin_SegmentID = segmentid::int and m.MarexMargin_FinYear = finyear
       and m.MarexMargin_Account = f.account and m.MarexMargin_Currency = f.currency
      where type = 'A' or m.MarexMargin_Account is null
         or (f.cash, f.initial, f.maintenance, f.variation, f.equity) is distinct from
            (m.MarexMargin_CashBalance, m.MarexMargin_InitialMargin, m.MarexMargin_MaintenanceMargin, m.MarexMargin_VariationMargin, m.MarexMargin_NetEquity)
      order by f.n;
  end if;
  return next result;
end $$;
