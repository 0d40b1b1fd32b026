-- Accounts and vouchers: main accounts, journal vouchers (demat charges), cash/bank vouchers (IINX funds).
create table Master_MainAccount (
  MainAccount_AccountCode varchar(20) primary key,
  MainAccount_Name varchar(100) not null,
  MainAccount_AccountType varchar(20),          -- Bank, Clients, Income, ...
  MainAccount_BankCashType varchar(10),         -- Bank or Cash
  MainAccount_BankAccountType varchar(20),      -- Clearing or Client
  MainAccount_BankAcNumber varchar(30),
  MainAccount_BankCompany varchar(20),
  MainAccount_ExchangeSegment int
);
create table Trans_JournalVoucher (
  JournalVoucher_ID serial primary key,
  JournalVoucher_CompanyID varchar(20) not null,
  JournalVoucher_SegmentID int,
  JournalVoucher_FinYear varchar(10),
  JournalVoucher_TransactionDate date not null,
  JournalVoucher_Narration varchar(200),
  JournalVoucher_SettlementNumber varchar(10),
  JournalVoucher_SettlementType varchar(2),
  JournalVoucher_BillNumber varchar(20),
  JournalVoucher_Prefix varchar(10),
  JournalVoucher_CreateUser int,
  JournalVoucher_CreateDateTime timestamp default localtimestamp
);
create table Trans_JournalVoucherDetail (
  JournalVoucherDetail_ID serial primary key,
  JournalVoucherDetail_VoucherID int not null references Trans_JournalVoucher on delete cascade,
  JournalVoucherDetail_MainAccountID varchar(20) not null,
  JournalVoucherDetail_SubAccountID varchar(20),
  JournalVoucherDetail_DebitAmount numeric(18,4) not null default 0,
  JournalVoucherDetail_CreditAmount numeric(18,4) not null default 0,
  JournalVoucherDetail_Narration varchar(200)
);
create table Trans_CashBankVouchers (
  CashBank_ID serial primary key,
  CashBank_CompanyID varchar(20) not null,
  CashBank_FinYear varchar(10),
  CashBank_CashBankAccount varchar(20) not null,
  CashBank_TransactionDate date,
  CashBank_BRS int,
  CashBank_CreateUser int,
  CashBank_CreateDateTime timestamp default localtimestamp
);
create table Trans_CashBankDetail (
  CashBankDetail_ID serial primary key,
  CashBankDetail_VoucherID int not null references Trans_CashBankVouchers on delete cascade,
  CashBankDetail_InstrumentDate date,
  CashBankDetail_SettlementNumber varchar(20),
  CashBankDetail_Narration varchar(200),
  CashBankDetail_PaymentAmount numeric(18,4) not null default 0,
  CashBankDetail_ReceiptAmount numeric(18,4) not null default 0
);

-- the text of child element name of an XML row
create function xml_text(node xml, name text) returns text language sql immutable as $$
  select (xpath('/*/' || name || '/text()', node))[1]::text
$$;

-- journaldata: <NewDataSet><Table> rows of MainAccountID, SubAccountID, DebitAmount, CreditAmount, Narration; one voucher of those lines
create function xmlJournalVoucherInsert_Update(journaldata text, createuser text, finyear text, compid text, journalvoucher_narration text,
    journalvoucherdetail_transactiondate timestamp, journalvoucher_settlementnumber text, journalvoucher_settlementtype text,
    journalvoucher_billnumber text, journalvoucher_prefix text, segmentid text) returns void language plpgsql as $$
declare voucher int;
begin
  if coalesce(array_length(xpath('/NewDataSet/Table', journaldata::xml), 1), 0) = 0 then return; end if;
  insert into Trans_JournalVoucher (JournalVoucher_CompanyID, JournalVoucher_SegmentID, JournalVoucher_FinYear, JournalVoucher_TransactionDate,
      JournalVoucher_Narration, JournalVoucher_SettlementNumber, JournalVoucher_SettlementType, JournalVoucher_BillNumber, JournalVoucher_Prefix, JournalVoucher_CreateUser)
    values (compid, segmentid::int, finyear, journalvoucherdetail_transactiondate::date, journalvoucher_narration, journalvoucher_settlementnumber,
      journalvoucher_settlementtype, journalvoucher_billnumber, journalvoucher_prefix, createuser::int)
    returning JournalVoucher_ID into voucher;
  insert into Trans_JournalVoucherDetail (JournalVoucherDetail_VoucherID, JournalVoucherDetail_MainAccountID, JournalVoucherDetail_SubAccountID,
      JournalVoucherDetail_DebitAmount, JournalVoucherDetail_CreditAmount, JournalVoucherDetail_Narration)
    select voucher, xml_text(t, 'JournalVoucherDetail_MainAccountID'), xml_text(t, 'JournalVoucherDetail_SubAccountID'),
           coalesce(xml_text(t, 'JournalVoucherDetail_DebitAmount')::numeric, 0), coalesce(xml_text(t, 'JournalVoucherDetail_CreditAmount')::numeric, 0),
           xml_text(t, 'JournalVoucherDetail_Narration')
    from unnest(xpath('/NewDataSet/Table', journaldata::xml)) t;
end $$;

-- cashbankdata: <NewDataSet><Table> rows as Import_IINXFunds returns them; one voucher on bank cashbankname dated tdate
create function xmlCashBankInsert(cashbankdata text, createuser text, finyear text, compid text, cashbankname text, tdate date, brs int)
returns void language plpgsql as $$
declare voucher int;
begin
  insert into Trans_CashBankVouchers (CashBank_CompanyID, CashBank_FinYear, CashBank_CashBankAccount, CashBank_TransactionDate, CashBank_BRS, CashBank_CreateUser)
    values (compid, finyear, cashbankname, tdate, brs, createuser::int)
    returning CashBank_ID into voucher;
  insert into Trans_CashBankDetail (CashBankDetail_VoucherID, CashBankDetail_InstrumentDate, CashBankDetail_SettlementNumber,
      CashBankDetail_Narration, CashBankDetail_PaymentAmount, CashBankDetail_ReceiptAmount)
    select voucher, xml_text(t, 'CashBank_InstrumentDate')::date, xml_text(t, 'CashBankDetail_SettlementNumber'), xml_text(t, 'CashBankDetail_Narration'),
           coalesce(xml_text(t, 'CashBankDetail_PaymentAmount')::numeric, 0), coalesce(xml_text(t, 'CashBankDetail_ReceiptAmount')::numeric, 0)
    from unnest(xpath('/NewDataSet/Table', cashbankdata::xml)) t;
end $$;

-- file: SettlementDate,SettlementNo,Description,PayIn,PayOut; a voucher line per row (pay-in paid from the bank, pay-out received)
create function Import_IINXFunds(module text, modifyuser text, excsegmt text, exchangesegmentid text, cashbankaccount text, filepath text,
    exchangetrades_companyid text, finyear text)
returns table ("CashBank_InstrumentDate" date, "CashBankDetail_SettlementNumber" text, "CashBankDetail_Narration" text,
    "CashBankDetail_PaymentAmount" numeric, "CashBankDetail_ReceiptAmount" numeric) language sql as $$
  select nullif(trim(split_part(line, ',', 1)), '')::date, trim(split_part(line, ',', 2)), trim(split_part(line, ',', 3)),
         coalesce(nullif(trim(split_part(line, ',', 4)), '')::numeric, 0), coalesce(nullif(trim(split_part(line, ',', 5)), '')::numeric, 0)
  from csv_lines(filepath) order by n
$$;

insert into Master_MainAccount values
  ('SYSTM00001', 'Clients - DP', 'Clients', null, null, null, null, null),
  ('SYSTM00042', 'DP Charges', 'Income', null, null, null, null, null),
  ('BANK000001', 'HDFC Bank Clearing', 'Bank', 'Bank', 'Clearing', '00602560001234', 'COR0000001', 1),
  ('BANK000002', 'ICICI Bank Clearing', 'Bank', 'Bank', 'Clearing', '000405001122', 'COR0000001', 1),
  ('BANK000003', 'HDFC Bank Clients', 'Bank', 'Bank', 'Client', '00602560005678', 'COR0000001', 1),
  ('BANK000004', 'Axis Bank Clearing', 'Bank', 'Bank', 'Clearing', '910020033445566', 'COR0000002', 1),
  ('BANK000005', 'SBI Clearing F&O', 'Bank', 'Bank', 'Clearing', '30012345678', 'COR0000001', 2);
