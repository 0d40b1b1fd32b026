-- DP accounts, with the exchange segments and depository participants their search boxes find.
create table Master_ExchangeSegments (
  ExchangeSegment_ID int primary key,
  ExchangeSegment_Name varchar(30) not null
);
create table Master_DP (
  DP_ID varchar(8) primary key,
  DP_Name varchar(100) not null,
  DP_Depository varchar(4) not null
);
create table Master_DPAccounts (
  DPAccounts_ID serial primary key,
  DPAccounts_CompanyID varchar(20) not null,
  DPAccounts_AccountName varchar(100) not null,
  DPAccounts_ShortName varchar(30),
  DPAccounts_AccountType varchar(20),
  DPAccounts_ExchangeSegmentID int not null default 0,   -- 0: all segments
  DPAccounts_DPID varchar(8),
  DPAccounts_ClientID varchar(16),
  DPAccounts_CMBPID varchar(16),
  DPAccounts_IsPledgeAccount char(1),
  DpAccounts_IsClosed char(1),                          -- C closed, else active
  DpAccounts_ILFSCode varchar(20),
  DpAccounts_POAID varchar(20),
  DpAccounts_PledgeType varchar(20),
  DPAccounts_CreateUser int,
  DPAccounts_CreateDateTime timestamp default localtimestamp,
  DPAccounts_ModifyUser int,
  DPAccounts_ModifyDateTime timestamp
);

-- module SelectFiledDetails: the account dpaccounts_id as the page shows it; module InsertUpdateDPAccount: a new account
create function SP_DPAccountDetails(module text, dpaccounts_id text default null, dpaccounts_companyid text default null,
    dpaccounts_accountname text default null, dpaccounts_shortname text default null, dpaccounts_accounttype text default null,
    dpaccounts_exchangesegmentid text default null, dpaccounts_dpid text default null, dpaccounts_clientid text default null,
    dpaccounts_cmbpid text default null, dpaccounts_createuser text default null, dpispledgeaccount text default null,
    dpisclosed text default null, dpilfscode text default null, dppoaid text default null, dpaccounts_pledgetype text default null)
returns setof refcursor language plpgsql as $$
#variable_conflict use_variable
declare account refcursor;
begin
  if module = 'SelectFiledDetails' then
    open account for
      select a.DPAccounts_AccountType as "ACC_Type", a.DPAccounts_AccountName as "DPAccounts_AccountName", a.DPAccounts_ShortName as "DPAccounts_ShortName",
             a.DPAccounts_ClientID as "DPAccounts_ClientID", a.DPAccounts_CMBPID as "DPAccounts_CMBPID", d.DP_Name as "DPName",
             a.DPAccounts_DPID as "DPAccounts_DPID", coalesce(s.ExchangeSegment_Name, 'ALL') as "ExchangeSegment",
             a.DPAccounts_ExchangeSegmentID as "DPAccounts_ExchangeSegmentID",
             case when a.DpAccounts_IsClosed = 'C' then 'C' else 'A' end as "DpAccounts_IsClosed",
             a.DpAccounts_ILFSCode as "DpAccounts_ILFSCode", a.DpAccounts_POAID as "DpAccounts_POAID", a.DPAccounts_CompanyID as "DPAccounts_CompanyID",
             a.DPAccounts_IsPledgeAccount as "DPAccounts_IsPledgeAccount", a.DpAccounts_PledgeType as "PRACC_Type"
      from Master_DPAccounts a left join Master_DP d on d.DP_ID = a.DPAccounts_DPID
        left join Master_ExchangeSegments s on s.ExchangeSegment_ID = a.DPAccounts_ExchangeSegmentID
      where a.DPAccounts_ID = dpaccounts_id::int;
    return next account;
  elsif module = 'InsertUpdateDPAccount' then
    insert into Master_DPAccounts (DPAccounts_CompanyID, DPAccounts_AccountName, DPAccounts_ShortName, DPAccounts_AccountType, DPAccounts_ExchangeSegmentID,
        DPAccounts_DPID, DPAccounts_ClientID, DPAccounts_CMBPID, DPAccounts_IsPledgeAccount, DpAccounts_IsClosed, DpAccounts_ILFSCode, DpAccounts_POAID,
        DpAccounts_PledgeType, DPAccounts_CreateUser)
      values (dpaccounts_companyid, dpaccounts_accountname, dpaccounts_shortname, dpaccounts_accounttype, coalesce(nullif(dpaccounts_exchangesegmentid, '')::int, 0),
        dpaccounts_dpid, dpaccounts_clientid, dpaccounts_cmbpid, dpispledgeaccount, dpisclosed, dpilfscode, dppoaid, dpaccounts_pledgetype, dpaccounts_createuser::int);
  end if;
end $$;

insert into Master_ExchangeSegments values (1, 'NSE-CM'), (2, 'NSE-FO'), (4, 'BSE-CM'), (27, 'INEX-COMM');
insert into Master_DP values ('IN300214', 'Ashoka Securities DP', 'NSDL'), ('IN301549', 'Stock Holding Corporation', 'NSDL'), ('12033200', 'Kaveri Depository Services', 'CDSL');
