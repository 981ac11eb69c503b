-- Sample "server" for the examples and tests: two users, object types with a nested object
-- attribute, a collection attribute, two attributes whose names differ only in case,
-- overloaded member functions and a static function, and a package with
-- procedures and functions with IN, OUT and IN OUT parameters.
INSERT INTO all_users VALUES ('HR', 101, '2024-01-01'), ('SCOTT', 102, '2024-01-01');

INSERT INTO all_objects (owner, object_name, object_type) VALUES
  ('HR', 'ADDRESS_T', 'TYPE'), ('HR', 'PHONE_LIST_T', 'TYPE'), ('HR', 'PERSON_T', 'TYPE'),
  ('HR', 'EMP_PKG', 'PACKAGE'), ('SCOTT', 'DEPT_T', 'TYPE');

INSERT INTO all_types (owner, type_name, typecode) VALUES
  ('HR', 'ADDRESS_T', 'OBJECT'), ('HR', 'PHONE_LIST_T', 'COLLECTION'), ('HR', 'PERSON_T', 'OBJECT'), ('SCOTT', 'DEPT_T', 'OBJECT');
INSERT INTO all_coll_types VALUES ('HR', 'PHONE_LIST_T', 'VARYING ARRAY', NULL, 'VARCHAR2');

INSERT INTO all_type_attrs VALUES
  ('HR', 'ADDRESS_T', 'STREET', NULL, NULL, 'VARCHAR2', 40, NULL, NULL, 1),
  ('HR', 'ADDRESS_T', 'CITY', NULL, NULL, 'VARCHAR2', 30, NULL, NULL, 2),
  ('HR', 'ADDRESS_T', 'ZIP_CODE', NULL, NULL, 'NUMBER', 22, 5, 0, 3),
  ('HR', 'ADDRESS_T', 'Zip_Code', NULL, NULL, 'NUMBER', 22, 5, 0, 4),
  ('HR', 'PERSON_T', 'PERSON_ID', NULL, NULL, 'NUMBER', 22, 10, 0, 1),
  ('HR', 'PERSON_T', 'FIRST_NAME', NULL, NULL, 'VARCHAR2', 30, NULL, NULL, 2),
  ('HR', 'PERSON_T', 'BIRTH_DATE', NULL, NULL, 'DATE', 7, NULL, NULL, 3),
  ('HR', 'PERSON_T', 'HOME_ADDRESS', NULL, 'HR', 'ADDRESS_T', NULL, NULL, NULL, 4),
  ('HR', 'PERSON_T', 'PHONES', NULL, 'HR', 'PHONE_LIST_T', NULL, NULL, NULL, 5),
  ('SCOTT', 'DEPT_T', 'DEPTNO', NULL, NULL, 'NUMBER', 22, 2, 0, 1),
  ('SCOTT', 'DEPT_T', 'DNAME', NULL, NULL, 'VARCHAR2', 14, NULL, NULL, 2);

-- Member functions of PERSON_T (FORMAT_NAME is overloaded), a member procedure and a static
-- function of ADDRESS_T (no SELF).
INSERT INTO all_arguments (owner, object_name, package_name, overload, argument_name, position, data_type, in_out, data_length, data_precision, data_scale, type_owner, type_name) VALUES
  ('HR', 'DEFAULT_CITY', 'ADDRESS_T', NULL, NULL, 0, 'VARCHAR2', 'OUT', NULL, NULL, NULL, NULL, NULL),
  ('HR', 'GET_AGE', 'PERSON_T', NULL, NULL, 0, 'NUMBER', 'OUT', 22, NULL, NULL, NULL, NULL),
  ('HR', 'GET_AGE', 'PERSON_T', NULL, 'SELF', 1, 'OBJECT', 'IN', NULL, NULL, NULL, 'HR', 'PERSON_T'),
  ('HR', 'FORMAT_NAME', 'PERSON_T', '1', NULL, 0, 'VARCHAR2', 'OUT', NULL, NULL, NULL, NULL, NULL),
  ('HR', 'FORMAT_NAME', 'PERSON_T', '1', 'SELF', 1, 'OBJECT', 'IN', NULL, NULL, NULL, 'HR', 'PERSON_T'),
  ('HR', 'FORMAT_NAME', 'PERSON_T', '2', NULL, 0, 'VARCHAR2', 'OUT', NULL, NULL, NULL, NULL, NULL),
  ('HR', 'FORMAT_NAME', 'PERSON_T', '2', 'SELF', 1, 'OBJECT', 'IN', NULL, NULL, NULL, 'HR', 'PERSON_T'),
  ('HR', 'FORMAT_NAME', 'PERSON_T', '2', 'STYLE', 2, 'NUMBER', 'IN', 22, NULL, NULL, NULL, NULL),
  ('HR', 'MOVE', 'PERSON_T', NULL, 'SELF', 1, 'OBJECT', 'IN/OUT', NULL, NULL, NULL, 'HR', 'PERSON_T'),
  ('HR', 'MOVE', 'PERSON_T', NULL, 'NEW_ADDRESS', 2, 'OBJECT', 'IN', NULL, NULL, NULL, 'HR', 'ADDRESS_T');

-- Package HR.EMP_PKG.
INSERT INTO all_arguments (owner, object_name, package_name, overload, argument_name, position, data_type, in_out, data_length, data_precision, data_scale, type_owner, type_name) VALUES
  ('HR', 'HIRE', 'EMP_PKG', NULL, 'P_NAME', 1, 'VARCHAR2', 'IN', NULL, NULL, NULL, NULL, NULL),
  ('HR', 'HIRE', 'EMP_PKG', NULL, 'P_SALARY', 2, 'NUMBER', 'IN', 22, 8, 2, NULL, NULL),
  ('HR', 'HIRE', 'EMP_PKG', NULL, 'P_ID', 3, 'NUMBER', 'OUT', 22, 10, 0, NULL, NULL),
  ('HR', 'GET_SALARY', 'EMP_PKG', NULL, NULL, 0, 'NUMBER', 'OUT', 22, 8, 2, NULL, NULL),
  ('HR', 'GET_SALARY', 'EMP_PKG', NULL, 'P_ID', 1, 'NUMBER', 'IN', 22, 10, 0, NULL, NULL),
  ('HR', 'RAISE_SALARY', 'EMP_PKG', NULL, 'P_ID', 1, 'NUMBER', 'IN', 22, 10, 0, NULL, NULL),
  ('HR', 'RAISE_SALARY', 'EMP_PKG', NULL, 'P_AMOUNT', 2, 'NUMBER', 'IN/OUT', 22, 8, 2, NULL, NULL),
  ('HR', 'RESET_ALL', 'EMP_PKG', NULL, NULL, 1, NULL, 'IN', NULL, NULL, NULL, NULL, NULL);

-- Tables: HR.DEPARTMENTS, HR.EMPLOYEES (a self reference, a composite index, a unique index and a
-- function-based index), HR.JOB_HISTORY (a composite key), SCOTT.DEPT.
INSERT INTO all_objects (owner, object_name, object_type) VALUES
  ('HR', 'DEPARTMENTS', 'TABLE'), ('HR', 'EMPLOYEES', 'TABLE'), ('HR', 'JOB_HISTORY', 'TABLE'), ('SCOTT', 'DEPT', 'TABLE');
INSERT INTO all_tables VALUES ('HR', 'DEPARTMENTS'), ('HR', 'EMPLOYEES'), ('HR', 'JOB_HISTORY'), ('SCOTT', 'DEPT');
INSERT INTO all_tab_columns (owner, table_name, column_name, column_id, data_type, data_length, data_precision, data_scale, char_length, nullable, data_default) VALUES
  ('HR', 'DEPARTMENTS', 'DEPARTMENT_ID', 1, 'NUMBER', 22, 4, 0, 0, 'N', NULL),
  ('HR', 'DEPARTMENTS', 'DEPARTMENT_NAME', 2, 'VARCHAR2', 30, NULL, NULL, 30, 'N', NULL),
  ('HR', 'DEPARTMENTS', 'LOCATION', 3, 'VARCHAR2', 40, NULL, NULL, 40, 'Y', '''HQ'''),
  ('HR', 'EMPLOYEES', 'EMPLOYEE_ID', 1, 'NUMBER', 22, 6, 0, 0, 'N', NULL),
  ('HR', 'EMPLOYEES', 'FIRST_NAME', 2, 'VARCHAR2', 20, NULL, NULL, 20, 'Y', NULL),
  ('HR', 'EMPLOYEES', 'LAST_NAME', 3, 'NVARCHAR2', 50, NULL, NULL, 25, 'N', NULL),
  ('HR', 'EMPLOYEES', 'EMAIL', 4, 'VARCHAR2', 25, NULL, NULL, 25, 'N', NULL),
  ('HR', 'EMPLOYEES', 'SALARY', 5, 'NUMBER', 22, 8, 2, 0, 'Y', NULL),
  ('HR', 'EMPLOYEES', 'HIRE_DATE', 6, 'DATE', 7, NULL, NULL, 0, 'N', 'SYSDATE'),
  ('HR', 'EMPLOYEES', 'DEPARTMENT_ID', 7, 'NUMBER', 22, 4, 0, 0, 'Y', NULL),
  ('HR', 'EMPLOYEES', 'MANAGER_ID', 8, 'NUMBER', 22, 6, 0, 0, 'Y', NULL),
  ('HR', 'EMPLOYEES', 'PHOTO', 9, 'RAW', 2000, NULL, NULL, 0, 'Y', NULL),
  ('HR', 'JOB_HISTORY', 'EMPLOYEE_ID', 1, 'NUMBER', 22, 6, 0, 0, 'N', NULL),
  ('HR', 'JOB_HISTORY', 'START_DATE', 2, 'DATE', 7, NULL, NULL, 0, 'N', NULL),
  ('HR', 'JOB_HISTORY', 'END_DATE', 3, 'DATE', 7, NULL, NULL, 0, 'Y', NULL),
  ('SCOTT', 'DEPT', 'DEPTNO', 1, 'NUMBER', 22, 2, 0, 0, 'N', NULL),
  ('SCOTT', 'DEPT', 'DNAME', 2, 'VARCHAR2', 14, NULL, NULL, 14, 'Y', NULL);
INSERT INTO all_constraints VALUES
  ('HR', 'DEPT_ID_PK', 'P', 'DEPARTMENTS', NULL, NULL, NULL, 'HR', 'DEPT_ID_PK'),
  ('HR', 'EMP_EMP_ID_PK', 'P', 'EMPLOYEES', NULL, NULL, NULL, 'HR', 'EMP_EMP_ID_PK'),
  ('HR', 'JHIST_PK', 'P', 'JOB_HISTORY', NULL, NULL, NULL, 'HR', 'JHIST_PK'),
  ('HR', 'EMP_DEPT_FK', 'R', 'EMPLOYEES', 'HR', 'DEPT_ID_PK', 'SET NULL', NULL, NULL),
  ('HR', 'EMP_MANAGER_FK', 'R', 'EMPLOYEES', 'HR', 'EMP_EMP_ID_PK', 'NO ACTION', NULL, NULL),
  ('HR', 'JHIST_EMP_FK', 'R', 'JOB_HISTORY', 'HR', 'EMP_EMP_ID_PK', 'CASCADE', NULL, NULL),
  ('SCOTT', 'PK_DEPT', 'P', 'DEPT', NULL, NULL, NULL, 'SCOTT', 'PK_DEPT');
INSERT INTO all_cons_columns VALUES
  ('HR', 'DEPT_ID_PK', 'DEPARTMENTS', 'DEPARTMENT_ID', 1),
  ('HR', 'EMP_EMP_ID_PK', 'EMPLOYEES', 'EMPLOYEE_ID', 1),
  ('HR', 'JHIST_PK', 'JOB_HISTORY', 'EMPLOYEE_ID', 1),
  ('HR', 'JHIST_PK', 'JOB_HISTORY', 'START_DATE', 2),
  ('HR', 'EMP_DEPT_FK', 'EMPLOYEES', 'DEPARTMENT_ID', 1),
  ('HR', 'EMP_MANAGER_FK', 'EMPLOYEES', 'MANAGER_ID', 1),
  ('HR', 'JHIST_EMP_FK', 'JOB_HISTORY', 'EMPLOYEE_ID', 1),
  ('SCOTT', 'PK_DEPT', 'DEPT', 'DEPTNO', 1);
INSERT INTO all_indexes (owner, index_name, index_type, table_owner, table_name, uniqueness) VALUES
  ('HR', 'DEPT_ID_PK', 'NORMAL', 'HR', 'DEPARTMENTS', 'UNIQUE'),
  ('HR', 'EMP_EMP_ID_PK', 'NORMAL', 'HR', 'EMPLOYEES', 'UNIQUE'),
  ('HR', 'EMP_EMAIL_UK', 'NORMAL', 'HR', 'EMPLOYEES', 'UNIQUE'),
  ('HR', 'EMP_NAME_IX', 'NORMAL', 'HR', 'EMPLOYEES', 'NONUNIQUE'),
  ('HR', 'EMP_UPPER_NAME_IX', 'FUNCTION-BASED NORMAL', 'HR', 'EMPLOYEES', 'NONUNIQUE'),
  ('HR', 'JHIST_PK', 'NORMAL', 'HR', 'JOB_HISTORY', 'UNIQUE'),
  ('SCOTT', 'PK_DEPT', 'NORMAL', 'SCOTT', 'DEPT', 'UNIQUE');
INSERT INTO all_ind_columns (index_owner, index_name, table_owner, table_name, column_name, column_position) VALUES
  ('HR', 'DEPT_ID_PK', 'HR', 'DEPARTMENTS', 'DEPARTMENT_ID', 1),
  ('HR', 'EMP_EMP_ID_PK', 'HR', 'EMPLOYEES', 'EMPLOYEE_ID', 1),
  ('HR', 'EMP_EMAIL_UK', 'HR', 'EMPLOYEES', 'EMAIL', 1),
  ('HR', 'EMP_NAME_IX', 'HR', 'EMPLOYEES', 'LAST_NAME', 1),
  ('HR', 'EMP_NAME_IX', 'HR', 'EMPLOYEES', 'FIRST_NAME', 2),
  ('HR', 'EMP_UPPER_NAME_IX', 'HR', 'EMPLOYEES', 'SYS_NC00010$', 1),
  ('HR', 'JHIST_PK', 'HR', 'JOB_HISTORY', 'EMPLOYEE_ID', 1),
  ('HR', 'JHIST_PK', 'HR', 'JOB_HISTORY', 'START_DATE', 2),
  ('SCOTT', 'PK_DEPT', 'SCOTT', 'DEPT', 'DEPTNO', 1);

-- Standalone routines (LIST_COLUMNS returns a cursor, REFRESH_STATS has no arguments), an
-- overloaded package member, and a view.
INSERT INTO all_objects (owner, object_name, object_type, object_id) VALUES
  ('HR', 'LIST_COLUMNS', 'PROCEDURE', 201), ('HR', 'NEXT_EMPLOYEE_ID', 'FUNCTION', 202), ('HR', 'REFRESH_STATS', 'PROCEDURE', 203),
  ('HR', 'EMP_DETAILS_VIEW', 'VIEW', 204);
INSERT INTO all_arguments (owner, object_name, package_name, overload, argument_name, position, data_type, in_out, data_length, object_id) VALUES
  ('HR', 'LIST_COLUMNS', NULL, NULL, 'P_TABLE', 1, 'VARCHAR2', 'IN', NULL, 201),
  ('HR', 'LIST_COLUMNS', NULL, NULL, 'P_CURSOR', 2, 'REF CURSOR', 'OUT', NULL, 201),
  ('HR', 'NEXT_EMPLOYEE_ID', NULL, NULL, NULL, 0, 'NUMBER', 'OUT', 22, 202),
  ('HR', 'FIND_EMPLOYEE', 'EMP_PKG', '1', 'P_ID', 1, 'NUMBER', 'IN', 22, NULL),
  ('HR', 'FIND_EMPLOYEE', 'EMP_PKG', '1', 'P_CURSOR', 2, 'REF CURSOR', 'OUT', NULL, NULL),
  ('HR', 'FIND_EMPLOYEE', 'EMP_PKG', '2', 'P_NAME', 1, 'VARCHAR2', 'IN', NULL, NULL),
  ('HR', 'FIND_EMPLOYEE', 'EMP_PKG', '2', 'P_CURSOR', 2, 'REF CURSOR', 'OUT', NULL, NULL);
INSERT INTO stub_procedure_cursors VALUES
  ('HR', NULL, 'LIST_COLUMNS', 'SELECT column_name, column_id, data_type FROM all_tab_columns WHERE owner = ''HR'' AND table_name = :P_TABLE ORDER BY column_id');
INSERT INTO all_views VALUES ('HR', 'EMP_DETAILS_VIEW', 'SELECT e.employee_id, e.last_name, d.department_name FROM employees e JOIN departments d USING (department_id)');
INSERT INTO all_tab_columns (owner, table_name, column_name, column_id, data_type, data_length, data_precision, data_scale, char_length, nullable) VALUES
  ('HR', 'EMP_DETAILS_VIEW', 'EMPLOYEE_ID', 1, 'NUMBER', 22, 6, 0, 0, 'N'),
  ('HR', 'EMP_DETAILS_VIEW', 'LAST_NAME', 2, 'NVARCHAR2', 50, NULL, NULL, 25, 'N'),
  ('HR', 'EMP_DETAILS_VIEW', 'DEPARTMENT_NAME', 3, 'VARCHAR2', 30, NULL, NULL, 30, 'N');
