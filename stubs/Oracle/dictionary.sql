-- Stand-in for an Oracle server's data dictionary: plain tables named after the dictionary views
-- that the design-time code queries. A sample schema fills them; the stand-in attaches the same
-- file as "sys", so both sys.all_types and all_types resolve.
CREATE TABLE all_users (username TEXT NOT NULL, user_id INTEGER, created TEXT);
CREATE TABLE all_objects (owner TEXT NOT NULL, object_name TEXT NOT NULL, object_type TEXT NOT NULL, status TEXT DEFAULT 'VALID', object_id INTEGER);
CREATE TABLE all_types (owner TEXT NOT NULL, type_name TEXT NOT NULL, typecode TEXT NOT NULL, incomplete TEXT DEFAULT 'NO');
CREATE TABLE all_coll_types (owner TEXT NOT NULL, type_name TEXT NOT NULL, coll_type TEXT NOT NULL, elem_type_owner TEXT, elem_type_name TEXT);
CREATE TABLE all_type_attrs (owner TEXT NOT NULL, type_name TEXT NOT NULL, attr_name TEXT NOT NULL, attr_type_mod TEXT,
  attr_type_owner TEXT, attr_type_name TEXT, length INTEGER, precision INTEGER, scale INTEGER, attr_no INTEGER);
CREATE TABLE all_arguments (owner TEXT NOT NULL, object_name TEXT NOT NULL, package_name TEXT, overload TEXT, argument_name TEXT,
  position INTEGER, data_level INTEGER DEFAULT 0, data_type TEXT, in_out TEXT DEFAULT 'IN', data_length INTEGER, data_precision INTEGER,
  data_scale INTEGER, type_owner TEXT, type_name TEXT, object_id INTEGER, sequence INTEGER, default_value TEXT, default_length INTEGER);
CREATE TABLE all_tables (owner TEXT NOT NULL, table_name TEXT NOT NULL);
CREATE TABLE all_tab_columns (owner TEXT NOT NULL, table_name TEXT NOT NULL, column_name TEXT NOT NULL, column_id INTEGER,
  data_type TEXT, data_length INTEGER, data_precision INTEGER, data_scale INTEGER, char_length INTEGER, nullable TEXT DEFAULT 'Y', data_default TEXT);
CREATE TABLE all_constraints (owner TEXT NOT NULL, constraint_name TEXT NOT NULL, constraint_type TEXT NOT NULL, table_name TEXT NOT NULL,
  r_owner TEXT, r_constraint_name TEXT, delete_rule TEXT, index_owner TEXT, index_name TEXT);
CREATE TABLE all_cons_columns (owner TEXT NOT NULL, constraint_name TEXT NOT NULL, table_name TEXT NOT NULL, column_name TEXT NOT NULL, position INTEGER);
CREATE TABLE all_indexes (owner TEXT NOT NULL, index_name TEXT NOT NULL, index_type TEXT DEFAULT 'NORMAL', table_owner TEXT NOT NULL,
  table_name TEXT NOT NULL, uniqueness TEXT DEFAULT 'NONUNIQUE');
CREATE TABLE all_ind_columns (index_owner TEXT NOT NULL, index_name TEXT NOT NULL, table_owner TEXT NOT NULL, table_name TEXT NOT NULL,
  column_name TEXT NOT NULL, column_position INTEGER, descend TEXT DEFAULT 'ASC');
CREATE TABLE all_views (owner TEXT NOT NULL, view_name TEXT NOT NULL, text TEXT);
-- Not a dictionary view: what the stand-in server runs for a procedure that returns a cursor.
CREATE TABLE stub_procedure_cursors (owner TEXT NOT NULL, package_name TEXT, object_name TEXT NOT NULL, cursor_sql TEXT NOT NULL);
