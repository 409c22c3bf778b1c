-- Stand-in for Microsoft SQL Server: compatibility objects that let PostgreSQL run the rewritten T-SQL.
-- Run by start.sh as a superuser; every statement may run again.
-- nvarchar columns are citext: comparisons ignore case as under SQL Server's default collation
CREATE EXTENSION IF NOT EXISTS citext SCHEMA public;
DO $$ BEGIN CREATE DOMAIN public.tinyint AS smallint CHECK (VALUE BETWEEN 0 AND 255); EXCEPTION WHEN duplicate_object THEN NULL; END $$;
-- bit columns are boolean; SET b = 1 and VALUES (.., 0, ..) need int -> boolean on assignment
UPDATE pg_cast SET castcontext = 'a' WHERE castsource = 'integer'::regtype AND casttarget = 'boolean'::regtype;
CREATE OR REPLACE FUNCTION public.tsql_tsadd(a timestamp, b text) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$ SELECT a + COALESCE(NULLIF(btrim(b), '')::time - time '00:00', interval '0') $$;
CREATE OR REPLACE FUNCTION public.tsql_booleq(a boolean, b integer) RETURNS boolean LANGUAGE sql IMMUTABLE STRICT AS $$ SELECT a = (b <> 0) $$;
CREATE OR REPLACE FUNCTION public.tsql_boolne(a boolean, b integer) RETURNS boolean LANGUAGE sql IMMUTABLE STRICT AS $$ SELECT a <> (b <> 0) $$;
CREATE OR REPLACE FUNCTION public.tsql_intbooleq(a integer, b boolean) RETURNS boolean LANGUAGE sql IMMUTABLE STRICT AS $$ SELECT (a <> 0) = b $$;
CREATE OR REPLACE FUNCTION public.tsql_intboolne(a integer, b boolean) RETURNS boolean LANGUAGE sql IMMUTABLE STRICT AS $$ SELECT (a <> 0) <> b $$;
-- string + string (strict, so NULL + x is NULL as in T-SQL), datetime + 'hh:mm', and bit (boolean) = / <> 0 or 1
DO $$ DECLARE o text; BEGIN
 FOREACH o IN ARRAY ARRAY['+ (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat)',
  '+ (LEFTARG = timestamp, RIGHTARG = text, FUNCTION = public.tsql_tsadd)',
  '= (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = public.tsql_booleq, COMMUTATOR = =, NEGATOR = <>)',
  '<> (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = public.tsql_boolne, COMMUTATOR = <>, NEGATOR = =)',
  '= (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = public.tsql_intbooleq, COMMUTATOR = =, NEGATOR = <>)',
  '<> (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = public.tsql_intboolne, COMMUTATOR = <>, NEGATOR = =)'] LOOP
  BEGIN EXECUTE 'CREATE OPERATOR public.' || o; EXCEPTION WHEN duplicate_function THEN NULL; END;
 END LOOP;
END $$;
-- T-SQL functions; the rewriter quotes the date part (DATEADD(DAY, ..) -> dateadd('day', ..))
CREATE OR REPLACE FUNCTION public.dateadd(u text, n integer, d timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$
 SELECT CASE lower(u) WHEN 'year' THEN d + n * interval '1 year' WHEN 'yy' THEN d + n * interval '1 year' WHEN 'yyyy' THEN d + n * interval '1 year'
  WHEN 'quarter' THEN d + n * interval '3 month' WHEN 'qq' THEN d + n * interval '3 month' WHEN 'q' THEN d + n * interval '3 month'
  WHEN 'month' THEN d + n * interval '1 month' WHEN 'mm' THEN d + n * interval '1 month' WHEN 'm' THEN d + n * interval '1 month'
  WHEN 'week' THEN d + n * interval '7 day' WHEN 'wk' THEN d + n * interval '7 day' WHEN 'ww' THEN d + n * interval '7 day'
  WHEN 'hour' THEN d + n * interval '1 hour' WHEN 'hh' THEN d + n * interval '1 hour'
  WHEN 'minute' THEN d + n * interval '1 minute' WHEN 'mi' THEN d + n * interval '1 minute' WHEN 'n' THEN d + n * interval '1 minute'
  WHEN 'second' THEN d + n * interval '1 second' WHEN 'ss' THEN d + n * interval '1 second' WHEN 's' THEN d + n * interval '1 second'
  WHEN 'millisecond' THEN d + n * interval '1 millisecond' WHEN 'ms' THEN d + n * interval '1 millisecond'
  ELSE d + n * interval '1 day' END $$;
CREATE OR REPLACE FUNCTION public.datediff(u text, a timestamp, b timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
 SELECT CASE WHEN lower(u) IN ('year','yy','yyyy') THEN extract(year FROM b)::int - extract(year FROM a)::int
  WHEN lower(u) IN ('quarter','qq','q') THEN (extract(year FROM b)::int * 4 + extract(quarter FROM b)::int) - (extract(year FROM a)::int * 4 + extract(quarter FROM a)::int)
  WHEN lower(u) IN ('month','mm','m') THEN (extract(year FROM b)::int * 12 + extract(month FROM b)::int) - (extract(year FROM a)::int * 12 + extract(month FROM a)::int)
  WHEN lower(u) IN ('week','wk','ww') THEN ((b::date - extract(dow FROM b)::int) - (a::date - extract(dow FROM a)::int)) / 7
  WHEN lower(u) IN ('hour','hh') THEN ((extract(epoch FROM date_trunc('hour', b)) - extract(epoch FROM date_trunc('hour', a))) / 3600)::int
  WHEN lower(u) IN ('minute','mi','n') THEN ((extract(epoch FROM date_trunc('minute', b)) - extract(epoch FROM date_trunc('minute', a))) / 60)::int
  WHEN lower(u) IN ('second','ss','s') THEN (extract(epoch FROM date_trunc('second', b)) - extract(epoch FROM date_trunc('second', a)))::int
  ELSE b::date - a::date END $$;
CREATE OR REPLACE FUNCTION public.datepart(u text, d timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
 SELECT CASE WHEN lower(u) IN ('year','yy','yyyy') THEN extract(year FROM d) WHEN lower(u) IN ('quarter','qq','q') THEN extract(quarter FROM d)
  WHEN lower(u) IN ('month','mm','m') THEN extract(month FROM d) WHEN lower(u) IN ('dayofyear','dy','y') THEN extract(doy FROM d)
  WHEN lower(u) IN ('weekday','dw') THEN extract(dow FROM d) + 1 WHEN lower(u) IN ('week','wk','ww') THEN extract(week FROM d)
  WHEN lower(u) IN ('hour','hh') THEN extract(hour FROM d) WHEN lower(u) IN ('minute','mi','n') THEN extract(minute FROM d)
  WHEN lower(u) IN ('second','ss','s') THEN floor(extract(second FROM d)) ELSE extract(day FROM d) END::int $$;
CREATE OR REPLACE FUNCTION public.year(d timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT extract(year FROM d)::int $$;
CREATE OR REPLACE FUNCTION public.month(d timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT extract(month FROM d)::int $$;
CREATE OR REPLACE FUNCTION public.day(d timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT extract(day FROM d)::int $$;
CREATE OR REPLACE FUNCTION public.len(s text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT length(rtrim(s)) $$;
CREATE OR REPLACE FUNCTION public.charindex(f text, s text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT strpos(s, f) $$;
CREATE OR REPLACE FUNCTION public.space(n integer) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT repeat(' ', n) $$;
CREATE OR REPLACE FUNCTION public.getdate() RETURNS timestamp LANGUAGE sql AS $$ SELECT localtimestamp $$;
CREATE OR REPLACE FUNCTION public.getutcdate() RETURNS timestamp LANGUAGE sql AS $$ SELECT now() AT TIME ZONE 'utc' $$;
CREATE OR REPLACE FUNCTION public.newid() RETURNS uuid LANGUAGE sql AS $$ SELECT gen_random_uuid() $$;
CREATE OR REPLACE FUNCTION public.object_id(n text) RETURNS integer LANGUAGE sql AS $$ SELECT to_regclass(replace(replace(regexp_replace(lower(n), '^\[?dbo\]?\.', ''), '[', ''), ']', ''))::oid::int $$;
CREATE OR REPLACE FUNCTION public.object_id(n text, t text) RETURNS integer LANGUAGE sql AS $$ SELECT public.object_id(n) $$;
