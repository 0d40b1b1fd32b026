-- Depository: charge heads, NSDL clients, DP transactions and demat charges.
create table Master_DPCharge (
  DPCharge_ID serial primary key,
  DPCharge_Code varchar(10) not null,
  DPCharge_Name varchar(100) not null,
  DPCharge_StaxApplicable char(1) default 'N',
  DPCharge_Rate numeric(18,4) not null default 0   -- charge per transaction
);
create table Master_NsdlClients (
  NsdlClients_BenAccountID varchar(16) primary key,
  NsdlClients_Name varchar(100) not null,
  NsdlClients_PAN varchar(10),
  NsdlClients_City varchar(50),
  NsdlClients_ChargeHeadID int references Master_DPCharge
);
create table Trans_DPTransactions (
  DPTransactions_ID serial primary key,
  DPTransactions_CompanyID varchar(20) not null,
  DPTransactions_SegmentID int not null,
  DPTransactions_BenAccountID varchar(16) not null references Master_NsdlClients,
  DPTransactions_Date date not null,
  DPTransactions_ISIN varchar(12),
  DPTransactions_Quantity numeric(18,4)
);
create table Trans_DematCharges (
  DematCharges_ID serial primary key,
  DematCharges_CompanyID varchar(20) not null,
  DematCharges_SegmentID int not null,
  DematCharges_FinYear varchar(10),
  DematCharges_BenAccountID varchar(16) not null,
  DematCharges_FromDate date not null,
  DematCharges_ToDate date not null,
  DematCharges_Transactions int not null,
  DematCharges_Rate numeric(18,4) not null,
  DematCharges_Amount numeric(18,4) not null,
  DematCharges_BillDate date,
  DematCharges_JournalVoucherID int references Trans_JournalVoucher on delete set null,
  DematCharges_CreateUser int,
  DematCharges_CreateDateTime timestamp default localtimestamp
);

-- charges generated for a period after todate are returned (the page refuses); else the period's charges go with their voucher
create function Delete_DematCharges(segmentid text, fromdate timestamp, todate timestamp, billdate timestamp, companyid text, finyear text)
returns setof refcursor language plpgsql as $$
declare later refcursor;
begin
  if exists (select 1 from Trans_DematCharges where DematCharges_CompanyID = companyid and DematCharges_SegmentID = segmentid::int
             and DematCharges_FinYear = finyear and DematCharges_FromDate > todate::date) then
    open later for select DematCharges_BenAccountID, DematCharges_FromDate, DematCharges_ToDate, DematCharges_Amount from Trans_DematCharges
      where DematCharges_CompanyID = companyid and DematCharges_SegmentID = segmentid::int and DematCharges_FinYear = finyear
        and DematCharges_FromDate > todate::date;
    return next later;
    return;
  end if;
  delete from Trans_JournalVoucher where JournalVoucher_ID in (select DematCharges_JournalVoucherID from Trans_DematCharges
    where DematCharges_CompanyID = companyid and DematCharges_SegmentID = segmentid::int and DematCharges_FinYear = finyear
      and DematCharges_FromDate <= todate::date and DematCharges_ToDate >= fromdate::date);
  delete from Trans_DematCharges where DematCharges_CompanyID = companyid and DematCharges_SegmentID = segmentid::int
    and DematCharges_FinYear = finyear and DematCharges_FromDate <= todate::date and DematCharges_ToDate >= fromdate::date;
end $$;

-- stores each client's charge (transactions in the period x the rate of the client's charge head) and returns the voucher lines:
-- a debit per client, one balancing credit to the account of global setting GS_DPCHARGEACCOUNT
create function Sp_GenerateDematCharges(segmentid text, companyid text, fromdate timestamp, todate timestamp, createuser text, finyear text, action text)
returns setof refcursor language plpgsql as $$
declare lines refcursor; stamp timestamp := localtimestamp;
begin
  insert into Trans_DematCharges (DematCharges_CompanyID, DematCharges_SegmentID, DematCharges_FinYear, DematCharges_BenAccountID, DematCharges_FromDate,
      DematCharges_ToDate, DematCharges_Transactions, DematCharges_Rate, DematCharges_Amount, DematCharges_CreateUser, DematCharges_CreateDateTime)
    select companyid, segmentid::int, finyear, t.DPTransactions_BenAccountID, fromdate::date, todate::date, count(*), h.DPCharge_Rate,
           count(*) * h.DPCharge_Rate, createuser::int, stamp
    from Trans_DPTransactions t join Master_NsdlClients c on c.NsdlClients_BenAccountID = t.DPTransactions_BenAccountID
      join Master_DPCharge h on h.DPCharge_ID = c.NsdlClients_ChargeHeadID
    where t.DPTransactions_CompanyID = companyid and t.DPTransactions_SegmentID = segmentid::int
      and t.DPTransactions_Date between fromdate::date and todate::date
    group by t.DPTransactions_BenAccountID, h.DPCharge_Rate;
  open lines for
    select stamp as "GenerateDate", a.MainAccount_AccountCode as "JournalVoucherDetail_MainAccountID", d.DematCharges_BenAccountID as "JournalVoucherDetail_SubAccountID",
           d.DematCharges_Amount as "JournalVoucherDetail_DebitAmount", 0::numeric as "JournalVoucherDetail_CreditAmount",
           'DP charges ' || to_char(fromdate, 'DD-MM-YYYY') || ' to ' || to_char(todate, 'DD-MM-YYYY') as "JournalVoucherDetail_Narration"
    from Trans_DematCharges d, (select MainAccount_AccountCode from Master_MainAccount where MainAccount_AccountType = 'Clients' order by 1 limit 1) a
    where d.DematCharges_CreateDateTime = stamp and d.DematCharges_CompanyID = companyid and d.DematCharges_SegmentID = segmentid::int
    union all
    select stamp, g.GlobalSettings_Value, null, 0, sum(d.DematCharges_Amount),
           'DP charges ' || to_char(fromdate, 'DD-MM-YYYY') || ' to ' || to_char(todate, 'DD-MM-YYYY')
    from Trans_DematCharges d join Config_GlobalSettings g on g.GlobalSettings_SegmentID = segmentid::int and g.GlobalSettings_Name = 'GS_DPCHARGEACCOUNT'
    where d.DematCharges_CreateDateTime = stamp and d.DematCharges_CompanyID = companyid and d.DematCharges_SegmentID = segmentid::int
    group by g.GlobalSettings_Value having count(*) > 0;
  return next lines;
end $$;

-- stamps the period's charges with the bill date and the journal voucher made for them on that date
create function Update_DematCharges(segmentid text, fromdate timestamp, todate timestamp, billdate timestamp, companyid text, finyear text)
returns void language sql as $$
  update Trans_DematCharges set DematCharges_BillDate = billdate::date,
      DematCharges_JournalVoucherID = (select max(JournalVoucher_ID) from Trans_JournalVoucher where JournalVoucher_CompanyID = companyid
        and JournalVoucher_SegmentID = segmentid::int and JournalVoucher_FinYear = finyear and JournalVoucher_TransactionDate = billdate::date)
  where DematCharges_CompanyID = companyid and DematCharges_SegmentID = segmentid::int and DematCharges_FinYear = finyear
    and DematCharges_FromDate = fromdate::date and DematCharges_ToDate = todate::date and DematCharges_JournalVoucherID is null;
$$;

insert into Master_DPCharge (DPCharge_Code, DPCharge_Name, DPCharge_StaxApplicable, DPCharge_Rate) values
  ('STD', 'Standard Scheme', 'Y', 15), ('PRM', 'Premium Scheme', 'Y', 8.5), ('STF', 'Staff Scheme', 'N', 0);
insert into Master_NsdlClients values
  ('IN30021410000001', 'Ramesh Kumar', 'ABCPK1234A', 'Mumbai', 1),
  ('IN30021410000002', 'Sunita Sharma', 'BXQPS5678B', 'Pune', 2),
  ('IN30021410000003', 'Anil Mehta', 'CMZPM9012C', 'Kolkata', 1);
insert into Trans_DPTransactions (DPTransactions_CompanyID, DPTransactions_SegmentID, DPTransactions_BenAccountID, DPTransactions_Date, DPTransactions_ISIN, DPTransactions_Quantity) values
  ('COR0000001', 1, 'IN30021410000001', '2026-11-03', 'INE009A01021', 100),
  ('COR0000001', 1, 'IN30021410000001', '2026-11-12', 'INE467B01029', 20),
  ('COR0000001', 1, 'IN30021410000001', '2026-11-25', 'INE062A01020', 50),
  ('COR0000001', 1, 'IN30021410000002', '2026-11-05', 'INE009A01021', 10),
  ('COR0000001', 1, 'IN30021410000002', '2026-11-20', 'INE062A01020', 40),
  ('COR0000001', 1, 'IN30021410000001', '2026-10-15', 'INE009A01021', 5);
insert into Config_GlobalSettings values (1, 'GS_DPCHARGEACCOUNT', 'SYSTM00042');
