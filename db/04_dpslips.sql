-- DP slip reports. The page cuts each report into a part file of lines "f1~f2~f3~f4~f5~f6~instruction type".
create table Trans_DPSlips (
  DPSlips_ID serial primary key,
  DPSlips_Report varchar(5) not null, -- DM or VERPT
  DPSlips_Field1 varchar(50), DPSlips_Field2 varchar(20), DPSlips_Field3 varchar(20),
  DPSlips_Field4 varchar(20), DPSlips_Field5 varchar(20), DPSlips_Field6 varchar(20),
  DPSlips_InstructionType varchar(50),
  DPSlips_CreateUser int,
  DPSlips_CreateDateTime timestamp default localtimestamp
);

-- filepath: the DM part file; filepath1: the VERPT part file
create function SP_import_dpslips(filepath text, filepath1 text, "user" text) returns void language sql as $$
  insert into Trans_DPSlips (DPSlips_Report, DPSlips_Field1, DPSlips_Field2, DPSlips_Field3, DPSlips_Field4, DPSlips_Field5,
      DPSlips_Field6, DPSlips_InstructionType, DPSlips_CreateUser)
    select report, trim(split_part(l, '~', 1)), trim(split_part(l, '~', 2)), trim(split_part(l, '~', 3)), trim(split_part(l, '~', 4)),
           trim(split_part(l, '~', 5)), trim(split_part(l, '~', 6)), trim(split_part(l, '~', 7)), "user"::int
    from (select 'DM' as report, filepath as f union all select 'VERPT', filepath1) files,
         regexp_split_to_table(pg_read_file(f), E'\r?\n') with ordinality l(l, n)
    where trim(l) <> ''
    order by report, n;
$$;
